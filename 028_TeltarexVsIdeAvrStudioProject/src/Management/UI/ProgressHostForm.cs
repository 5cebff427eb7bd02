using System.Windows;
using System.Windows.Interop;
using Microsoft.VisualStudio.PlatformUI;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.Management.UI
{
    /// <summary>
    /// A modal window that shows a progress control over the IDE while a long operation runs.
    /// </summary>
    public class ProgressHostForm : DialogWindow
    {
        public ProgressHostForm(ProgressControl progressControl)
        {
            Content = progressControl;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            HasHelpButton = false;
        }

        public void SetDteMainWindowAsOwner()
        {
            var dte = ShellServices.DTE();
            if (dte != null)
            {
                new WindowInteropHelper(this).Owner = dte.MainWindow.HWnd;
            }
        }
    }
}
