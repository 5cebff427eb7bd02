using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using ObvaFen.Internal;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Utils.Windows;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage
{
  /// <summary>
  /// Represents the user control which shows ASF settings to project properties page.
  /// </summary>
  public partial class AvrSoftwareFrameworkProjectSettingsHostControl : UserControl
  {
    private IAsfVersionInfoSelectorControl control;
    private IAsfVersionInfoService versionInfoService;
    /// <summary>
    /// Set only by LoadAsfSettings once the version info service exists. Until then,
    /// SelectVersionInProject and ApplySettings do nothing.
    /// </summary>
    private bool asfInstalled = false;

    /// <summary>
    /// Event raised when ASF version changes in the control
    /// </summary>
    public event EventHandler<EventArgs> VersionChanged;

    /// <summary>
    /// Construct a new instance of the AvrSoftwareFrameworkProjectSettingsHostControl
    /// </summary>
    public AvrSoftwareFrameworkProjectSettingsHostControl()
    {
      // InitializeComponent creates elementHostMain, which LoadAsfSettings later fills with the
      // WPF version selector.
      using ( MemoryPressureReliever p = new MemoryPressureReliever() )
      {
        InitializeComponent();
      } // end of using
      // Null when no ASF version info service is registered. LoadAsfSettings then leaves the host
      // empty.
      versionInfoService = ATServiceProvider.GetService<global::ObvaFen.Services.IAsfVersionInfoService, global::ObvaFen.Services.IAsfVersionInfoService>();
    }

    /// <summary>
    /// Select the ASF version in the project.
    /// </summary>
    /// <param name="projectNode">Reference to project nodeVS hierarchy object</param>
    public void SelectVersionInProject(AvrProjectNode projectNode)
    {
      if (!asfInstalled)
      {
        return;
      }
      try
      {
        control.SelectVersionInProject(projectNode);
      }
      catch (Exception e)
      {
        // Selection failures are logged, not thrown, so the property page still opens.
        Logger.LogError("Failed to load the ASF User interface for the project.", e);
      }
    }

    /// <summary>
    /// Load the ASF version control.
    /// </summary>
    /// <param name="projectNode">Reference to project node object</param>
    public void LoadAsfSettings(AvrProjectNode projectNode)
    {
      if (versionInfoService == null)
      {
        return;
      }

      asfInstalled = true;
      control = versionInfoService.GetVersionSelectorControl();
      if (control != null)
      {
        control.VersionChanged += new EventHandler<EventArgs>(this.HandleVersionChanged);
        using ( MemoryPressureReliever p = new MemoryPressureReliever() )
        {
          // The selector is placed in an ElementHost, so it must be a WPF UIElement, or this cast
          // throws.
          this.elementHostMain.Child = (System.Windows.UIElement)control;
          control.Load(projectNode);
        } // end of using
      }
    }

    /// <summary>
    /// Apply ASF settings to the project.
    /// </summary>
    /// <param name="projectNode">Reference to project node object</param>
    public void ApplySettings(AvrProjectNode projectNode)
    {
      if (asfInstalled && control != null)
      {
        control.Save(projectNode);
      }
    }

    private void HandleVersionChanged(object sender, System.EventArgs e)
    {
      if(this.VersionChanged != null)
      {
        // Re-raised with this host as the sender, so subscribers never see the inner selector.
        this.VersionChanged(this, new EventArgs());
      }
    }
  }
}
