/*
 * Code-behind for a data breakpoint setup panel whose F1 key opens a context help topic. When the
 * Loaded handler runs, it attaches the key handler to the hosting window, so F1 is seen wherever
 * focus sits in that window.
 */
using System.Windows;
using System.Windows.Input;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    public partial class ArmSetupControl
    {
        public ArmSetupControl()
        {
            InitializeComponent();
        }
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                var help = ShellServices.Help();
                if (help != null) help.DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.SAM.Window");
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            parentWindow.KeyDown += UserControl_KeyDown;
        }
    }
}
