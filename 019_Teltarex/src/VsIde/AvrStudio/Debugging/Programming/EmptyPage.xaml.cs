/*
 * Shows a message passed in by the caller in the text block of a WPF page.
 */
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Interaction logic for EmptyPage.xaml
    /// </summary>
    public partial class EmptyPage : Page
    {
        public EmptyPage(string message)
        {
            InitializeComponent();
            // InitializeComponent must run first because it creates textBlock from the XAML.
            this.textBlock.Text = message;
        }
    }
}
