/*
 * Validates that a double lies in an inclusive range, with an optional custom message, and runs a
 * board-settings page that shows one target voltage through the Vtg dependency property. The page
 * reads the voltage when it loads and when Read is pressed, and sets IsDirty when the voltage
 * control changes. On Write it sends the value and re-reads it if that succeeds. If the write
 * fails it reports the failure, and it clears IsDirty either way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services;
using ObvaFen;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class DoubleRangeRule : System.Windows.Controls.ValidationRule
	{
        public double Max { get; set; }
        public double Min { get; set; }
        public string ErrorText { get; set; }

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double doubleValue = 0;

            // Only a boxed double passes this check, so a boxed int or a string is rejected before
            // the range test.
            if (!(value is Double))
            {
                return new System.Windows.Controls.ValidationResult(false,
                  "Supplied type is not a double.");
            }

            doubleValue = (double)value;
            // Both bounds are inclusive: with Min 0 and Max 5.5, the values 0 and 5.5 pass while
            // 5.6 fails.
            if ((doubleValue < Min) || (doubleValue > Max))
            {
                string message = "Please enter a number in the range: " + Min + " - " + Max + ".";
                // ErrorText is a format string in which {0} is Min and {1} is Max; if it is
                // malformed, the FormatException is swallowed and the default message built above
                // is kept.
                if (!string.IsNullOrEmpty(ErrorText)){
                    try{
                        message = string.Format(ErrorText, Min, Max);
                    }
                    catch (Exception){
                    }
                }
                return new System.Windows.Controls.ValidationResult(false, message);
            }
            else
            {
                return new System.Windows.Controls.ValidationResult(true, null);
            }
        }
	}

    public partial class BoardSettingsPageQT600 : ProgrammingPage
    {
        /// <summary>
        /// Is the page dirty.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty =
          DependencyProperty.Register("IsDirty", typeof(bool),
            typeof(BoardSettingsPageQT600), null);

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
            typeof(BoardSettingsPageQT600), null);

        /// <summary>
        /// The vtg.
        /// </summary>
        public double Vtg
        {
            get { return (double)GetValue(VtgProperty); }
            set { SetValue(VtgProperty, value); }
        }
      
        public BoardSettingsPageQT600()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ReadButton_Click(null, null);
        }

        public override void UpdateVtg(double vtg, int decimals, double vccmin, double vccmax, object obj)
		{
            if (Double.IsNaN(vtg)){
                Vtg = 0;    //if vtg = NaN assume that target is not powered, ptherwise slider cannot be moved.
            }else{
                this.Vtg = vtg;
            }
		}

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's read is given this page, and IsDirty is then cleared, so a fresh
            // reading replaces any unsaved edit.
            MainWnd.ReadVtg(this);
            IsDirty = false;
        }

        private void Vtg_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            IsDirty = true;
        }

        private void WriteButton_Click(object sender, RoutedEventArgs e)
        {
            IStatus status = ProgLogic.SetVtg(Vtg);
            // After a successful write the value is read back, so the page shows a new reading
            // rather than only what was entered.
            if (status.IsOk())
            {
                MainWnd.ReadVtg(this);
            }
            if (!status.IsOk())
            {
				ATServiceProvider.StatusService.ReportStatusInteractive(status);
                
            }
            // IsDirty is cleared even when the write failed, so the rejected value is no longer
            // flagged as unsaved.
            IsDirty = false;
        }
    }
}
