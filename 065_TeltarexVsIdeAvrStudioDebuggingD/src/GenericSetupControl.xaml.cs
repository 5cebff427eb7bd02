/*
 * Code-behind for the generic data breakpoint setup panel, which shows its own help topic when F1
 * is pressed.
 */
using System.Windows;
using System.Windows.Input;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    public partial class GenericSetupControl
    {
        public GenericSetupControl()
        {
            InitializeComponent();
        }
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                var help = ShellServices.Help();
                // Nothing happens when the shell help service returns null.
                if (help != null) help.DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.Generic.Window");
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            // Hooking the window rather than the control catches F1 even when focus is outside
            // this panel.
            parentWindow.KeyDown += UserControl_KeyDown;
        }
    }
}
