/*
 * Code-behind for the UC3 setup form. Once loaded, it subscribes to the KeyDown event of its host
 * window. Pressing F1 in that window then opens the UC3 data breakpoint help topic when the shell
 * help service is available.
 */
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.VSHelp;
using System.Windows;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    using System.Windows.Controls;
    using System.Windows.Input;


    /// <summary>
    /// Interaction logic for UC3SetupControl.xaml
    /// </summary>
    public partial class UC3SetupControl : UserControl
    {
        public UC3SetupControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                Help help = ShellServices.Help();
                help?.DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.UC3.Window");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooking the host window rather than the control catches F1 even when keyboard focus
            // is elsewhere in the window.
            Window.GetWindow(this).KeyDown += this.UserControl_KeyDown;
        }
    }
}
