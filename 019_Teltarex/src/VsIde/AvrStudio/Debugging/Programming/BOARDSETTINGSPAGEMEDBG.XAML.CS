namespace Teltarex.VsIde.AvrStudio.Debugging.Programming {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BoardSettingsPageMEdbg.xaml
    /// </summary>
    public partial class BoardSettingsPageMEdbg : ProgrammingPage {
        public BoardSettingsPageMEdbg()
            : base() {
            this.InitializeComponent();
        }

        private void SetTargetPowerSwitchOn() {
            global::ObvaFen.Services.IStatus status;
            ProgLogic.ExecuteToolCommand("current_measurement_off", out status);

            if (!status.IsOk()) {
                ProgLogic.Log("\nFailed to set power switch... ");
            } else {
                ProgLogic.Log("\nPower switch turned on... ");
            }

            ProgLogic.WriteStatusToLog(status);
        }

        private void SetTargetPowerSwitchOff() {
            global::ObvaFen.Services.IStatus status;
            ProgLogic.ExecuteToolCommand("current_measurement_on", out status);

            if (!status.IsOk()) {
                ProgLogic.Log("\nFailed to set power switch... ");
            } else {
                ProgLogic.Log("\nPower switch turned off... ");
            }

            ProgLogic.WriteStatusToLog(status);
        }

        private void Pson_OnClick(object sender, RoutedEventArgs e) {
            SetTargetPowerSwitchOn();
        }

        private void Psoff_OnClick(object sender, RoutedEventArgs e) {
            SetTargetPowerSwitchOff();
        }
    }
}
