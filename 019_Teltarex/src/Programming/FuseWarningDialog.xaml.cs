/*
 * Shows the given fuse entries for confirmation and records in Continue which button closed the
 * window.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.VisualStudio.PlatformUI;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;

namespace Teltarex.Programming
{
    /// <summary>
    /// Asks the user whether to continue with the listed fuse settings.
    /// </summary>
    public partial class FuseWarningDialog : DialogWindow
    {
        public FuseWarningDialog(IEnumerable<FuseChecker.FuseInfo> fuses, bool showMoreWarnings = true)
        {
            // The fuse sequence is copied into an observable collection, and DontShowWarnings
            // starts as the inverse of showMoreWarnings.
            Fuses = new ObservableCollection<FuseChecker.FuseInfo>(fuses);
            DontShowWarnings = !showMoreWarnings;
            InitializeComponent();
            DataContext = this;
        }

        public ObservableCollection<FuseChecker.FuseInfo> Fuses { get; private set; }

        public bool Continue { get; private set; }

        public bool DontShowWarnings { get; private set; }

        private void NoButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Continue stays false unless Yes was clicked, including when the window is closed
            // some other way.
            Continue = false;
            Close();
        }

        private void YesButton_OnClick(object sender, RoutedEventArgs e)
        {
            Continue = true;
            Close();
        }
    }
}
