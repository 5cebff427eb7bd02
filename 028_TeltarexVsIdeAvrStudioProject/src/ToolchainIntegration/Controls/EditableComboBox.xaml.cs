namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
  using System.Windows;
  using System.Windows.Controls;
    
  /// <summary>
  /// Interaction logic for EditableComboBox.xaml
  /// </summary>
  public partial class EditableComboBox : UserControl {
    public EditableComboBox() {
      InitializeComponent();
    }
  }//EditableComboBox
}
