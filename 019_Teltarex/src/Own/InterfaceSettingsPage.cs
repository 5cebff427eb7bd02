using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The settings page of the selected programming interface.
    /// </summary>
    public class InterfaceSettingsPage : Page
    {
        public void UpdatePage(IProgrammingDialog dialog)
        {
            Tag = dialog;
        }
    }
}
