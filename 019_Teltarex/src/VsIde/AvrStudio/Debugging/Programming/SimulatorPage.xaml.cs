using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Interaction logic for SimulatorPage.xaml
    /// </summary>
    public partial class SimulatorPage : Page
    {
        #region Construction / Initialization / Destruction

        /// <summary>
        /// Class constructor.
        /// </summary>
        public SimulatorPage()
        {
            // The page has no code-behind logic; the Stop on break checkbox is declared in the
            // XAML only.
            InitializeComponent();
        }

        #endregion
    }
}
