namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection
{
  /// <summary>
  /// Interaction logic for DeviceSelectionControl.xaml
  /// </summary>
  public partial class DeviceSelectionControl
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of <see cref="DeviceSelectionControl"/>
    /// </summary>
    public DeviceSelectionControl()
    {
      // InitializeComponent creates the named controls and resources that Load and the filter
      // handlers depend on.
      InitializeComponent();
    }

    #endregion
  }
}
