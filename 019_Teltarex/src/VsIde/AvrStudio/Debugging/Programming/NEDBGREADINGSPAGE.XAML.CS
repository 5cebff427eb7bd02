namespace Teltarex.VsIde.AvrStudio.Debugging.Programming {
    using System.Globalization;
    using System.Windows;

    public partial class NEdbgReadingsPage : ProgrammingPage {
		#region Dependency Properties

		public static DependencyProperty IsDirtyProperty =
			DependencyProperty.Register("IsDirty", typeof(bool), typeof(NEdbgReadingsPage));

		public bool IsDirty {
			get { return (bool)GetValue(NEdbgReadingsPage.IsDirtyProperty); }
			set { this.SetValue(NEdbgReadingsPage.IsDirtyProperty, value); }
		}

		public static DependencyProperty TsupMaximumProperty =
			DependencyProperty.Register("TsupMaximum", typeof(double), typeof(NEdbgReadingsPage));

		public double TsupMaximum {
			get { return (double)GetValue(NEdbgReadingsPage.TsupMaximumProperty); }
			set { this.SetValue(NEdbgReadingsPage.TsupMaximumProperty, value); }
		}

		public static DependencyProperty TsupSetpointProperty =
			DependencyProperty.Register("TsupSetpoint", typeof(double), typeof(NEdbgReadingsPage));

		public double TsupSetpoint {
			get { return (double)GetValue(NEdbgReadingsPage.TsupSetpointProperty); }
			set { this.SetValue(NEdbgReadingsPage.TsupSetpointProperty, value); }
		}

		public static DependencyProperty TsupProperty =
			DependencyProperty.Register("Tsup", typeof(double), typeof(NEdbgReadingsPage));

		public double Tsup {
			get { return (double)GetValue(NEdbgReadingsPage.TsupProperty); }
			set { this.SetValue(NEdbgReadingsPage.TsupProperty, value); }
		}

		public static DependencyProperty TsupValidProperty =
			DependencyProperty.Register("TsupValid", typeof(bool), typeof(NEdbgReadingsPage));
		public bool TsupValid {
			get { return (bool)GetValue(NEdbgReadingsPage.TsupValidProperty); }
			set { this.SetValue(NEdbgReadingsPage.TsupValidProperty, value); }
		}

		#endregion
	
        public NEdbgReadingsPage()
            : base() {
            this.InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            TsupMaximum = 5.5;
            tsupSetpointRule.Max = TsupMaximum;
            tsupSetpointRule.ErrorText = string.Format("The voltage can be in the range 0 to {0:F1} V", TsupMaximum);

            TsupReadButton_Click(null, null);
			//This is needed because slider reset the value to 0 before loads, that will set the structure item that is binded in dirty state.
            TsupSetpoint = Tsup;
            IsDirty = false;
        }

        private void realTsup_SetpointChanged(object sender, System.EventArgs e) {
            if (TsupSetpoint < 1.6 && TsupSetpoint > 0) {
                TsupSetpoint = 1.6;
            }

            IsDirty = true;
        }

        private void TsupReadButton_Click(object sender, RoutedEventArgs e) {
            TsupValid = true;
            ProgLogic.Log("\nReading target voltage setpoint... ");

            global::ObvaFen.Services.IStatus status;
            string value = ProgLogic.ExecuteToolCommand("get_tsup_setpoint", out status);

            if (!status.IsOk()) {
                TsupValid = false;
            }

            ProgLogic.WriteStatusToLog(status);

            if (value == null) {
                value = string.Empty;
            }

            if (value.EndsWith("V")) {
                double result;
                Tsup = double.TryParse(value.TrimEnd('V'), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
            }
            else {
                if (TsupValid) {
                    ProgLogic.Log(string.Format("Failed to parse {0}", value));
                }
                else {
                    Tsup = double.NaN;
                }
            }
        }

        private void TsupWriteButton_Click(object sender, RoutedEventArgs e) {
            ProgLogic.Log("\nWriting target voltage setpoint... ");

            global::ObvaFen.Services.IStatus status;
            ProgLogic.ExecuteToolCommand(string.Format("set_tsup={0}", (int)(TsupSetpoint * 1000.0)), out status);
            ProgLogic.WriteStatusToLog(status);
            if (!status.IsOk()) {
                return;
            }
            MainWnd.ReadVtg(this);
            this.IsDirty = false;
            TsupReadButton_Click(sender, e);
        }
    }
}
