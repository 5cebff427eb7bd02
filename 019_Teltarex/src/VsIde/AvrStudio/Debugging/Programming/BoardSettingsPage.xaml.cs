/*
 * Shows and edits board voltages and the clock generator for the current device, bound through
 * dependency properties. On load it caps all setpoint validation at the device's highest VccMax,
 * then reads the board through ProgLogic. The Vtg and AREF slider handlers keep each AREF setpoint
 * at or below the Vtg setpoint and mark the page dirty. Writing sends the setpoints to the board
 * and, on success, reads the voltage and board settings back. Any failed step is reported through
 * the status service, and IsDirty is cleared after every read or write attempt.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ObvaFen.Services;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public partial class BoardSettingsPage: ProgrammingPage
    {
        #region Dependency Properties
        /// <summary>
        /// Set by any slider change and cleared after each read or write, including ones that fail.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty",
                                                                typeof(bool), typeof(BoardSettingsPage));

        /// <summary>
        /// Upper bound shared by the Vtg and both AREF setpoint validation rules, set in
        /// Page_Loaded.
        /// </summary>
        public static readonly DependencyProperty SetPointMaximumProperty = DependencyProperty.Register("SetPointMaximum",
                                                                typeof(double), typeof(BoardSettingsPage));

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        public double SetPointMaximum
        {
            get { return (double)GetValue(SetPointMaximumProperty); }
            set { SetValue(SetPointMaximumProperty, value); }
        }
        #endregion
        /// <summary>
        /// The setpoint properties are what WriteButton_Click sends to the board. Vtg changes only
        /// through UpdateVtg, while Aref0 and Aref1 change only through ReadBoardsettings.
        /// </summary>
        public static readonly DependencyProperty VtgSetpointProperty =
                                                DependencyProperty.Register("VtgSetpoint", typeof(double),
                                                typeof(BoardSettingsPage));
        public static readonly DependencyProperty VtgProperty = DependencyProperty.Register("Vtg", typeof(double),
                                                typeof(BoardSettingsPage));

        public static readonly DependencyProperty Aref0SetpointProperty = DependencyProperty.Register("Aref0Setpoint", 
                                                                typeof(double), typeof(BoardSettingsPage));
        public static readonly DependencyProperty Aref0Property = DependencyProperty.Register("Aref0", typeof(double),
                                                typeof(BoardSettingsPage));

        public static readonly DependencyProperty Aref1SetpointProperty = DependencyProperty.Register("Aref1Setpoint", 
                                                                typeof(double), typeof(BoardSettingsPage));
        public static readonly DependencyProperty Aref1Property = DependencyProperty.Register("Aref1", typeof(double), 
                                                typeof(BoardSettingsPage));

        /// <summary>
        /// The clock frequency is kept as a double for binding. ReadBoardsettings converts it from
        /// the long read from the board, and WriteButton_Click converts it back.
        /// </summary>
        public static readonly DependencyProperty ClockGeneratorProperty = DependencyProperty.Register("ClockGenerator",
                                                                typeof(double), typeof(BoardSettingsPage));

        public double VtgSetpoint
        {
            get { return (double)GetValue(VtgSetpointProperty); }
            set { SetValue(VtgSetpointProperty, value); }
        }
        public double Vtg
        {
            get { return (double)GetValue(VtgProperty); }
            set { SetValue(VtgProperty, value); }
        }

        public double Aref0Setpoint
        {
            get { return (double)GetValue(Aref0SetpointProperty); }
            set { SetValue(Aref0SetpointProperty, value); }
        }
        public double Aref0
        {
            get { return (double)GetValue(Aref0Property); }
            set { SetValue(Aref0Property, value); }
        }

        public double Aref1Setpoint
        {
            get { return (double)GetValue(Aref1SetpointProperty); }
            set { SetValue(Aref1SetpointProperty, value); }
        }
        public double Aref1
        {
            get { return (double)GetValue(Aref1Property); }
            set { SetValue(Aref1Property, value); }
        }

        public double ClockGenerator
        {
            get { return (double)GetValue(ClockGeneratorProperty); }
            set { SetValue(ClockGeneratorProperty, value); }
        }

        public BoardSettingsPage()
        {
            // Setting Language before InitializeComponent makes WPF bindings in the XAML format
            // and parse numbers with the current culture instead of the default en-US, so a
            // culture using a decimal comma shows 3,3 V.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //  From device max supported Voltage
            try
            {
                // Any exception while getting the device or its variants falls back to a 5.5 V
                // ceiling. This includes Max over an empty variant list.
                IDevice device = new ProgrammingData().deviceService.GetDeviceFromName(MainWnd.GetCurrentDevice());

                SetPointMaximum = device.Variants.Max(v => v.VccMax);
            }
            catch (Exception)
            {
                SetPointMaximum = 5.5;
            }

            // With a ceiling of 5.5 each rule's message reads "The voltage can be in the range 0
            // to 5.5 V"; F1 always shows one decimal, so 5 becomes "5.0".
            vtgSetpointRule.Max = SetPointMaximum;
            vtgSetpointRule.ErrorText = string.Format("The voltage can be in the range 0 to {0:F1} V", SetPointMaximum);

                aref0SetpointRule.Max = SetPointMaximum;
                aref0SetpointRule.ErrorText = string.Format("The voltage can be in the range 0 to {0:F1} V", SetPointMaximum);

                aref1SetpointRule.Max = SetPointMaximum;
                aref1SetpointRule.ErrorText = string.Format("The voltage can be in the range 0 to {0:F1} V", SetPointMaximum);

            // The board is read once on load through the same path as the Read button, with null
            // sender and arguments.
            ReadButton_Click(null, null);
        }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads the target voltage through the dialog, then the board properties with logging
            // requested. A failed read is reported interactively, and IsDirty is cleared either
            // way.
            MainWnd.ReadVtg(this);
            IStatus status;
            ReadBoardsettings(true, out status);
            if (!status.IsOk())
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(status);
            }
            IsDirty = false;
        }

        #region Vtg
        /// <summary>
        /// A NaN voltage is shown as 0; the decimals and Vcc range arguments are not used by this
        /// page.
        /// </summary>
        public override void UpdateVtg(double vtg, int decimals, double vccmin, double vccmax, object obj)
        {
            if (double.IsNaN(vtg))
            {
                Vtg = 0;
            }
            else
            {
                Vtg = vtg;
            }
        }
        #endregion

        /// <summary>
        /// Fills locals through ProgLogic and copies them to the properties only when the status is
        /// OK, so a failed read leaves the previous values showing. The board's vcc value becomes
        /// VtgSetpoint, not the measured Vtg.
        /// </summary>
        private bool ReadBoardsettings(bool logOutput, out IStatus status)
        {
            double vcc = 0, aref0 = 0, aref0Setpoint = 0, aref1 = 0, aref1Setpoint = 0;
            long clkfDfll = 0;

            ProgLogic.ReadBoardProperties(logOutput, ref vcc, ref aref0, ref aref0Setpoint, ref aref1, ref aref1Setpoint, ref clkfDfll, out status);
            if (status.IsOk())
            {
                VtgSetpoint = vcc;
                Aref0 = aref0;
                Aref0Setpoint = aref0Setpoint;
                Aref1 = aref1;
                Aref1Setpoint = aref1Setpoint;
                ClockGenerator = Convert.ToDouble(clkfDfll);
            }
            return status.IsOk();
        }

        #region Event handlers
        // If the Vcc is changed so that it is lower than the AREF
        // setpoints, then lower the AREF setpoints.
        private void realSliderVtg_SetPointChanged(object sender, EventArgs e)
        {
            // For example, moving VtgSetpoint from 5.0 to 3.3 with Aref0Setpoint at 5.0 and
            // Aref1Setpoint at 2.5 sets Aref0Setpoint to 3.3 and leaves Aref1Setpoint unchanged.
            if (VtgSetpoint < Aref0Setpoint)
                Aref0Setpoint = VtgSetpoint;
            if (VtgSetpoint < Aref1Setpoint)
                Aref1Setpoint = VtgSetpoint;

            IsDirty = true;
        }

        private void realSliderAref_SetPointChanged(object sender, EventArgs e)
        {
            // If the AREF voltage ends up higher than the Vcc, raise the
            // Vcc to match.
            double ArefVoltage = ((RealSliderControl)sender).SetPoint;
            // The new AREF value is taken from the sending slider, which must be a
            // RealSliderControl, so one handler can serve any AREF slider. For example, an AREF of
            // 4.0 with VtgSetpoint 3.3 raises VtgSetpoint to 4.0.
            if (VtgSetpoint < ArefVoltage)
                VtgSetpoint = ArefVoltage;

            IsDirty = true;
        }

        private void clockSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            IsDirty = true;
        }

        private void WriteButton_Click(object sender, RoutedEventArgs e)
        {
            IStatus status;
            // Only the Vtg setpoint is rounded to one decimal, so 3.26 is sent as 3.3, while the
            // AREF setpoints go as they are. Convert.ToInt64 rounds the clock to the nearest whole
            // number instead of truncating it, so 1000000.6 becomes 1000001.
            ProgLogic.WriteBoardProperties(Math.Round(VtgSetpoint, 1), Aref0Setpoint, Aref1Setpoint, Convert.ToInt64(ClockGenerator), out status);
            // Re-read when there's no error
            if (status.IsOk())
            {
                // This re-read passes false for logOutput, unlike the read started by the Read
                // button or page load.
                MainWnd.ReadVtg(this);
                ReadBoardsettings(false, out status);
            }
            // status holds either the write failure or the result of the re-read, and IsDirty is
            // cleared even when the write failed.
            if (!status.IsOk())
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(status);
            }
            IsDirty = false;
        }
        #endregion
    }
}
