/*
 * Shows and writes three board settings as dependency properties: target voltage, reference
 * voltage and clock generator. Loading or Read gets the voltage through the dialog and the
 * reference and clock through ReadBoardsettings. Editing any value sets IsDirty, and the Vtg and
 * Aref handlers keep Aref no greater than Vtg. Write sends all three rounded values in one call
 * and re-reads them if it succeeds. Any failure is reported through the status service, and
 * IsDirty is cleared afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public partial class BoardSettingsPageSTK500 : ProgrammingPage
    {
        #region Properties
        /// <summary>
        /// Is the page dirty.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty =
          DependencyProperty.Register("IsDirty", typeof(bool),
            typeof(BoardSettingsPageSTK500), null);

        /// <summary>
        /// Is the page dirty.
        /// </summary>
        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        /// <summary>
        /// The vtg.
        /// </summary>
        public static readonly DependencyProperty VtgProperty =
          DependencyProperty.Register("Vtg", typeof(double),
            typeof(BoardSettingsPageSTK500), null);

        /// <summary>
        /// The vtg.
        /// </summary>
        public double Vtg
        {
            get { return (double)GetValue(VtgProperty); }
            set { SetValue(VtgProperty, value); }
        }

        /// <summary>
        /// The aref.
        /// </summary>
        public static readonly DependencyProperty ArefProperty =
          DependencyProperty.Register("Aref", typeof(double),
            typeof(BoardSettingsPageSTK500), null);

        /// <summary>
        /// The aref.
        /// </summary>
        public double Aref
        {
            get { return (double)GetValue(ArefProperty); }
            set { SetValue(ArefProperty, value); }
        }

        /// <summary>
        /// The clock generator.
        /// </summary>
        public static readonly DependencyProperty ClockGeneratorProperty =
            DependencyProperty.Register("ClockGenerator", typeof(double),
                typeof(BoardSettingsPageSTK500), null);

        /// <summary>
        /// The clock generator.
        /// </summary>
        public double ClockGenerator
        {
            // ClockGenerator is held as a double although the board call takes a whole number; it
            // is converted from a long on read and back to a long on write.
            get { return (double)GetValue(ClockGeneratorProperty); }
            set { SetValue(ClockGeneratorProperty, value); }
        }

        #endregion

        public BoardSettingsPageSTK500()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ReadButton_Click(null, null);
        }

        public override void UpdateVtg(double vtg, int decimals, double vccmin, double vccmax, object obj)
        {
            if (Double.IsNaN(vtg))
            {
                this.Vtg = 0;  //if vtg = NaN assume that target is not powered, ptherwise slider cannot be moved.
            }
            else
            {
                this.Vtg = vtg;
            }
        }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.ReadVtg(this);
            IStatus status;
            // The Read button passes true for logOutput; the bool result is ignored and only
            // status decides whether to report.
            ReadBoardsettings(true, out status);
            if (!status.IsOk())
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(status);
            }
            IsDirty = false;
        }

        private bool ReadBoardsettings(bool logOutput, out IStatus status)
        {
            // The locals start at 0 and are copied to the properties only when the status is OK,
            // so a failed read leaves the previous Aref and ClockGenerator on screen.
            double aref = 0;
            long clockGenerator = 0;
            ProgLogic.ReadBoardPropertiesSTK500(logOutput, ref aref, ref clockGenerator, out status);
            if (status.IsOk())
            {
                Aref = aref;
                ClockGenerator = Convert.ToDouble(clockGenerator);
            }
            return status.IsOk();
        }

        private void Vtg_Changed(object sender, EventArgs e)
        {
            // Keeps Aref at or below Vtg: with Vtg 5.0 and Aref 4.0, lowering Vtg to 3.3 pulls
            // Aref down to 3.3. The two are then equal, so if Aref_Changed runs next its check
            // fails and the chain stops.
            if(Vtg < Aref)
            {
                Aref = Vtg;
            }
            IsDirty = true;
        }

        private void Aref_Changed(object sender, EventArgs e)
        {
            // The mirror rule: raising Aref above Vtg pushes Vtg up to match, so Aref 4.0 with Vtg
            // 3.3 makes Vtg 4.0.
            if (Vtg < Aref)
            {
                Vtg = Aref;
            }
            IsDirty = true;
        }

        private void clockSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            IsDirty = true;
        }

        private void WriteButton_Click(object sender, RoutedEventArgs e)
        {
            IStatus status;
            // Voltages are rounded to one decimal, so 3.27 becomes 3.3. The clock goes through
            // Convert.ToInt64, which rounds halves to even, so 1000.5 becomes 1000.
            ProgLogic.WriteBoardPropertiesSTK500(Math.Round(Vtg, 1), Math.Round(Aref, 1), Convert.ToInt64(ClockGenerator), out status);
            if (status.IsOk())
            {
                MainWnd.ReadVtg(this);  //reads everything - needs to be called if Vtg changed.
                // This re-read passes false for logOutput and reuses status. If the write succeeds
                // but this read fails, the read failure is what gets reported below.
                ReadBoardsettings(false, out status);
            }
            if (!status.IsOk())
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(status);
            }
            IsDirty = false;
        }
    }
}
