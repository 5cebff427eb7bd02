/*
 * Shows and sets a device's lock state: the security bit, or the debug access level on CORTEX-M23
 * parts. Page_Loaded takes the IProgrammingDialog passed in Tag and its programming logic, then
 * sets up labels and buttons from the device's features and architecture. If the auto-read choice
 * stored in the registry is on, it starts a read at once. Reads and writes run through
 * programmingLogic and report back via ReadDone or VerifyDone, which move to the UI thread before
 * updating the label. The button handlers rely on programmingLogic and isL11, which are only set
 * once Page_Loaded finds a dialog in Tag.
 */
using TargetCommands = Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Interaction logic for the secuirty page
    /// </summary>
    public partial class SecurityPage : Page
    {
        #region Definitions

        /// <summary>
        /// Registry module and key for the auto-read checkbox; Page_Loaded reads the value with a
        /// default of true and Page_Unloaded writes it back.
        /// </summary>
        private const string RegistryModuleName = "Programming";
        private const string RegistryAutoRead = "AutoReadSecurityBit";

        #endregion

        #region Variables

        /// <summary>
        /// True only for a CORTEX-M23 device whose name contains "L11"; set in Page_Loaded and used
        /// by both program handlers to choose the chip-erase path.
        /// </summary>
        private bool isL11;
        private IProgrammingLogic programmingLogic;

        #endregion

        #region Construction / Initialization / Destruction

        /// <summary>
        /// Class constructor
        /// </summary>
        public SecurityPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            checkBoxAutoRead.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryAutoRead, true);

            // Without a dialog in Tag the method returns here, leaving programmingLogic null and
            // the controls as declared in XAML.
            ProgrammingDialog = Tag as IProgrammingDialog;
            if (ProgrammingDialog == null) { return; }

            ProgrammingDialog.StatusText = "OK";
            ProgrammingDialog.Progress = 0;

            programmingLogic = ProgrammingDialog.ProgrammingLogic;

            // Devices without the SecurityBit feature get the read label, Read button and checkbox
            // hidden, since there is nothing to read.
            if (programmingLogic.Device.HasFeature(FeatureTypes.SecurityBit))
            {
                if (checkBoxAutoRead.IsChecked == true)
                {
                    // The handler ignores its arguments, so nulls are passed; it starts an
                    // asynchronous read whose result reaches the label through ReadDone.
                    ReadButton_Click(null, null);
                }
                else
                {
                    LblSecurityBit.Content = "Value: Unknown";
                }
            }
            else
            {
                LblSecurityBit.Visibility = Visibility.Hidden;
                Read.Visibility = Visibility.Hidden;
                checkBoxAutoRead.Visibility = Visibility.Hidden;
            }

            // The architecture match is exact and case-sensitive; only L11 devices get the second
            // button and the extra DAL 1 line in the description.
            if (programmingLogic.Device.Architecture == "CORTEX-M23")
            {
                secGrpBox.Header = "Debug Access Level";
                isL11 = programmingLogic.Device.Name.Contains("L11");
                Program1.Visibility = isL11 ? Visibility.Visible : Visibility.Hidden;
                Program.Content = "Set DAL 0";
                Program.ToolTip = "Press button to set DAL 0";
                Program1.Visibility = isL11 ? Visibility.Visible : Visibility.Hidden;
                Description.Text = "Setting the debug access level to 0 will lock the chip from further access\n"
                    + (isL11 ? "Setting the debug access level to 1 will lock the secure part of the chip\n" : string.Empty)
                    + "Once set, the only way to restore more access the security bit is to issue a Chip Erase command from the Memories page\n";
            }
            else
            {
                Program1.Visibility = Visibility.Hidden;
                Description.Text = "Setting the security bit will lock the chip from further access through all external\nprogramming and debugging interfaces\nOnce set, the only way to clear the security bit is doing the Chip Erase command\nor asserting the erase pin to 1 where available.\n\nCheck the device datasheet for details on the security bit.";
            }

            // On a simulator both Read and Program are disabled, but Program1 and the checkbox
            // keep the state set above.
            if (ProgrammingDialog.CurrentTool.IsSimulator())
            {
                Read.IsEnabled = false;
                Program.IsEnabled = false;
            }
        }

        #endregion

        #region User Interface

        #region Members

        /// <summary>
        /// Set from Tag in Page_Loaded; the callbacks also use its WindowHandler to parent error
        /// reports.
        /// </summary>
        internal IProgrammingDialog ProgrammingDialog { get; private set; }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Devices with the feature set the bit and get VerifyDone to show the result. L11 devices
        /// without it run chip erase with code 33. Any other device sets the bit with no callback,
        /// so the label is not updated.
        /// </summary>
        private void ProgramButton_Click(object sender, RoutedEventArgs e)
        {
            if (programmingLogic.Device.HasFeature(FeatureTypes.SecurityBit))
            {
                programmingLogic.SetSecurityBit(VerifyDone);
            }
            else if (isL11)
            {
                programmingLogic.ExecuteChipErase(33, string.Empty);
            }
            else
            {
                programmingLogic.SetSecurityBit(null);
            }
        }

        /// <summary>
        /// Program1 is only visible on L11 devices, where it runs chip erase with code 34 instead
        /// of 33.
        /// </summary>
        private void Program1Button_Click(object sender, RoutedEventArgs e)
        {
            if (isL11)
            {
                programmingLogic.ExecuteChipErase(34, string.Empty);
            }
            else
            {
                programmingLogic.SetSecurityBit(null);
            }
        }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor stays until ReadDone clears it.
            Cursor = Cursors.Wait;
            programmingLogic.GetSecurityBit(ReadDone);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) checkbox state is saved as true.
            RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryAutoRead, checkBoxAutoRead.IsChecked ?? true);
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Displays the security bit
        /// </summary>
        internal void ReadDone(IStatus status, object o)
        {
            // The callback may arrive on a worker thread; Invoke reruns this same method on the UI
            // thread, and the return stops this call from touching controls.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new TargetCommands.DoneMethod(ReadDone), status, o);
                return;
            }

            Cursor = null;

            // With an OK status, only the strings "True" and "False" map to Set and Cleared;
            // anything else shows Unknown. A null result with OK status leaves the label as it
            // was.
            if (o != null)
            {
                if (status.IsOk())
                {
                    Type oType = o.GetType();

                    if (oType.Name == "String" && o.ToString() == "True")
                    {
                        LblSecurityBit.Content = "Value: Set";
                    }
                    else if (oType.Name == "String" && o.ToString() == "False")
                    {
                        LblSecurityBit.Content = "Value: Cleared";
                    }
                    else
                    {
                        LblSecurityBit.Content = "Value: Unknown";
                    }
                }
                else
                {
                    LblSecurityBit.Content = "Value: Unknown";
                }
            }

            // Any failure shows Unknown and reports the status interactively, whether or not a
            // result object came back.
            if (!status.IsOk())
            {
                LblSecurityBit.Content = "Value: Unknown";
                ATServiceProvider.StatusService.ReportStatusInteractive(status, ProgrammingDialog.WindowHandler);
            }
        }

        /// <summary>
        /// Displays the security bit.
        /// </summary>
        internal void VerifyDone(IStatus status, object o)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new TargetCommands.DoneMethod(VerifyDone), status, o);
                return;
            }

            Cursor = null;

            // On success the label shows Set straight from the status, without reading the bit
            // back from the device.
            if (!status.IsOk())
            {
                LblSecurityBit.Content = "Value: Unknown";
                ATServiceProvider.StatusService.ReportStatusInteractive(status, ProgrammingDialog.WindowHandler);
            }
            else
            {
                LblSecurityBit.Content = "Value: Set";
            }
        }

        #endregion
    }
}
