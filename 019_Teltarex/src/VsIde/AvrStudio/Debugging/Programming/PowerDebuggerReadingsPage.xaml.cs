/*
 * Code-behind that reads Power Debugger values through ProgLogic.ExecuteToolCommand, parses the
 * text replies into numbers and exposes them as dependency properties for binding. On load it
 * fixes the supply maximum, configures the setpoint validation rule, reads both channels and the
 * supply setpoint, then copies the read setpoint into the editable one. Each command's status is
 * logged, and a failed command clears the matching Valid flag. Editing the setpoint marks the page
 * dirty. Writing sends the value in millivolts, then on success refreshes the main window's
 * reading and reads the setpoint back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Programming.DataModel;
using Teltarex.VsIde.AvrStudio.Services.DeviceInfo;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    ///   Page showing Power Debugger channel readings and the target supply voltage setpoint.
    /// </summary>
    public partial class PowerDebuggerReadingsPage
    {
        /// <summary>
        /// Channel currents are stored in amperes: the microampere text from the tool is scaled by
        /// 1e-6. Voltages are stored in volts.
        /// </summary>
        public static DependencyProperty ChannelACurrentProperty =
            DependencyProperty.Register("ChannelACurrent",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double ChannelACurrent
        {
            get { return (double)GetValue(ChannelACurrentProperty); }
            set { SetValue(ChannelACurrentProperty, value); }
        }

        public static DependencyProperty ChannelAVoltageProperty =
            DependencyProperty.Register("ChannelAVoltage",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double ChannelAVoltage
        {
            get { return (double)GetValue(ChannelAVoltageProperty); }
            set { SetValue(ChannelAVoltageProperty, value); }
        }

        public static DependencyProperty ChannelAValidProperty =
            DependencyProperty.Register("ChannelAValid",
            typeof(bool), typeof(PowerDebuggerReadingsPage));
        public bool ChannelAValid
        {
            get { return (bool)GetValue(ChannelAValidProperty); }
            set { SetValue(ChannelAValidProperty, value); }
        }

        public static DependencyProperty ChannelBCurrentProperty =
            DependencyProperty.Register("ChannelBCurrent",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double ChannelBCurrent
        {
            get { return (double)GetValue(ChannelBCurrentProperty); }
            set { SetValue(ChannelBCurrentProperty, value); }
        }

        public static DependencyProperty ChannelBVoltageProperty =
            DependencyProperty.Register("ChannelBVoltage",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double ChannelBVoltage
        {
            get { return (double)GetValue(ChannelBVoltageProperty); }
            set { SetValue(ChannelBVoltageProperty, value); }
        }

        public static DependencyProperty ChannelBValidProperty =
            DependencyProperty.Register("ChannelBValid",
            typeof(bool), typeof(PowerDebuggerReadingsPage));
        public bool ChannelBValid
        {
            get { return (bool)GetValue(ChannelBValidProperty); }
            set { SetValue(ChannelBValidProperty, value); }
        }

        /// <summary>
        /// True while an edited setpoint has not been written; cleared on load and after a
        /// successful write.
        /// </summary>
        public static DependencyProperty IsDirtyProperty =
            DependencyProperty.Register("IsDirty",
            typeof(bool), typeof(PowerDebuggerReadingsPage));
        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        public static DependencyProperty TsupMaximumProperty =
            DependencyProperty.Register("TsupMaximum",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double TsupMaximum
        {
            get { return (double)GetValue(TsupMaximumProperty); }
            set { SetValue(TsupMaximumProperty, value); }
        }

        /// <summary>
        /// TsupSetpoint is the value the user edits and writes, while Tsup holds the value last
        /// read back from the tool.
        /// </summary>
        public static DependencyProperty TsupSetpointProperty =
            DependencyProperty.Register("TsupSetpoint",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double TsupSetpoint
        {
            get { return (double)GetValue(TsupSetpointProperty); }
            set { SetValue(TsupSetpointProperty, value); }
        }

        public static DependencyProperty TsupProperty =
            DependencyProperty.Register("Tsup",
            typeof(double), typeof(PowerDebuggerReadingsPage));
        public double Tsup
        {
            get { return (double)GetValue(TsupProperty); }
            set { SetValue(TsupProperty, value); }
        }

        public static DependencyProperty TsupValidProperty =
            DependencyProperty.Register("TsupValid",
            typeof(bool), typeof(PowerDebuggerReadingsPage));
        public bool TsupValid
        {
            get { return (bool)GetValue(TsupValidProperty); }
            set { SetValue(TsupValidProperty, value); }
        }

        public PowerDebuggerReadingsPage()
        {
            InitializeComponent();
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId="System.Windows.RoutedEventArgs.OriginalSource",
            Justification="Event handlers generated by the Visual Studio editor.")]
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Hard code the maximum to be 5.5V for now. Since this is a peculiarity of Power Debugger,
            // it is cumbersome to read it from TargetService, so we hard code it here.
            TsupMaximum = 5.5;
            // tsupSetpointRule is a validation rule from the XAML. With the maximum at 5.5 its
            // message reads "0 to 5.5 V", because F1 gives one decimal place.
            tsupSetpointRule.Max = TsupMaximum;
            tsupSetpointRule.ErrorText = string.Format("The voltage can be in the range 0 to {0:F1} V", TsupMaximum);

            // Both handlers ignore their sender and event arguments, so passing nulls is fine.
            ReadButton_Click(null, null);
            TsupReadButton_Click(null, null);
            // The editor starts from the value read from the tool. IsDirty is cleared after the
            // copy so the page opens with no pending write.
            TsupSetpoint = Tsup;
            IsDirty = false;
        }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // Both flags start true each time, and a failure of either command for a channel
            // (current or voltage) clears that channel's flag.
            ChannelAValid = true;
            ChannelBValid = true;

            ProgLogic.Log("\nReading current on channel A... ");
            IStatus resultStatus;
            // Replies carry a unit suffix. For example, "12.5uA" ends with "uA", is trimmed to
            // "12.5" and is stored as 12.5e-6 A.
            string ca = ProgLogic.ExecuteToolCommand("singlesample_a_current", out resultStatus);
            if (!resultStatus.IsOk())
            {
                ChannelAValid = false;
            }
            ProgLogic.WriteStatusToLog(resultStatus);

            ProgLogic.Log("\nReading voltage on channel A... ");
            string va = ProgLogic.ExecuteToolCommand("singlesample_a_voltage", out resultStatus);
            if (!resultStatus.IsOk())
            {
                ChannelAValid = false;
            }
            ProgLogic.WriteStatusToLog(resultStatus);

            ProgLogic.Log("\nReading current on channel B... ");
            string cb = ProgLogic.ExecuteToolCommand("singlesample_b_current", out resultStatus);
            if (!resultStatus.IsOk())
            {
                ChannelBValid = false;
            }
            ProgLogic.WriteStatusToLog(resultStatus);

            ProgLogic.Log("\nReading voltage on channel B... ");
            string vb = ProgLogic.ExecuteToolCommand("singlesample_b_voltage", out resultStatus);
            if (!resultStatus.IsOk())
            {
                ChannelBValid = false;
            }
            ProgLogic.WriteStatusToLog(resultStatus);

            // Null replies become empty strings so the EndsWith checks below cannot throw.
            ca = ca ?? string.Empty;
            va = va ?? string.Empty;
            cb = cb ?? string.Empty;
            vb = vb ?? string.Empty;

            double value;

            // There are three cases for each value. With the expected suffix, the text is parsed,
            // and an unparsable number gives NaN. Without the suffix on a failed channel, the
            // value becomes NaN. Without the suffix on a channel reported OK, the text is only
            // logged and the previous value stays.
            if (ca.EndsWith("uA"))
            {
                // Parsing uses the invariant culture, so a dot is the decimal separator whatever
                // the UI locale.
                ChannelACurrent = double.TryParse(ca.TrimEnd('u','A'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? value * 1e-6 : double.NaN;
            }
            else if (!ChannelAValid)
            {
                ChannelACurrent = double.NaN;
            }
            else 
            {
                ProgLogic.Log(string.Format("Failed to parse {0}", ca));
            }

            if (cb.EndsWith("uA"))
            {
                ChannelBCurrent = double.TryParse(cb.TrimEnd('u','A'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? value * 1e-6 : double.NaN;
            }
            else if (!ChannelBValid)
            {
                ChannelBCurrent = double.NaN;
            }
            else
            {
                ProgLogic.Log(string.Format("Failed to parse {0}", cb));
            }

            if (va.EndsWith("V"))
            {
                // Voltage replies are already in volts, so no scaling is applied.
                ChannelAVoltage = double.TryParse(va.TrimEnd('V'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : double.NaN;
            }
            else if (!ChannelAValid)
            {
                ChannelAVoltage = double.NaN;
            }
            else
            {
                ProgLogic.Log(string.Format("Failed to parse {0}", va));
            }

            if (vb.EndsWith("V"))
            {
                ChannelBVoltage = double.TryParse(vb.TrimEnd('V'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : double.NaN;
            }
            else if (!ChannelBValid)
            {
                ChannelBVoltage = double.NaN;
            }
            else
            {
                ProgLogic.Log(string.Format("Failed to parse {0}", vb));
            }
        }

        /// <summary>
        /// Any setpoint strictly between 0 and 1.6 is raised to 1.6; for example, 1.0 becomes 1.6.
        /// Exactly 0 and values of 1.6 or more are kept. Every change marks the page dirty.
        /// </summary>
        private void realTsup_SetpointChanged(object sender, EventArgs e)
        {
            // The Power Debugger does not support 1 V - it calls it 0 V if you try to set it.
            if (TsupSetpoint < 1.6 && TsupSetpoint > 0)
            {
                TsupSetpoint = 1.6;
            }
            IsDirty = true;
        }

        /// <summary>
        /// Uses the same suffix-and-parse scheme as the channel readings, with a "V" suffix. A
        /// failed command with no suffix sets Tsup to NaN, while an OK reply without the suffix is
        /// only logged.
        /// </summary>
        private void TsupReadButton_Click(object sender, RoutedEventArgs e)
        {
            TsupValid = true;

            ProgLogic.Log("\nReading target voltage setpoint... ");
            IStatus resultStatus;
            string tsp = ProgLogic.ExecuteToolCommand("get_tsup_setpoint", out resultStatus);
            if (!resultStatus.IsOk())
            {
                TsupValid = false;
            }
            ProgLogic.WriteStatusToLog(resultStatus);

            double value;
            tsp = tsp ?? string.Empty;

            if (tsp.EndsWith("V"))
            {
                Tsup = !double.TryParse(
                    tsp.TrimEnd('V'),
                    System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out value) ? double.NaN : value;
            }
            else if (!TsupValid)
            {
                Tsup = double.NaN;
            }
            else
            {
                ProgLogic.Log(string.Format("Failed to parse {0}", tsp));
            }
        }

        private void TsupWriteButton_Click(object sender, RoutedEventArgs e)
        {
            ProgLogic.Log("\nWriting target voltage setpoint... ");
            IStatus resultStatus;
            // The setpoint is sent as whole millivolts, and the int cast truncates any fraction.
            // For example, 2.5 V is sent as set_tsup=2500.
            string tsp = ProgLogic.ExecuteToolCommand(string.Format("set_tsup={0}", (int)(TsupSetpoint * 1000)), out resultStatus);
            ProgLogic.WriteStatusToLog(resultStatus);
            if (resultStatus.IsOk())
            {
                // These steps run only after a successful write. On failure IsDirty stays true and
                // Tsup is not re-read.
                MainWnd.ReadVtg(this);
                IsDirty = false;
                TsupReadButton_Click(sender, e);
            }
        }
    }
}
