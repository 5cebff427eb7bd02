/*
 * Hosts a WPF panel that programs, verifies or reads one memory type of the current device. The
 * constructor looks up the device by name and sets labels and checkboxes for that device and
 * memory type. The Loaded handler then restores the recent-file list and checkbox states from the
 * registry, and the Unloaded handler saves them again. The button handlers gather the options and
 * pass them to the programming logic object before its Program, Verify or Read call. A hex start
 * offset typed for .bin and .dat files is parsed on each edit into a field that the offset step
 * sends before programming or verifying.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    using System;
    using System.Windows;
    using Teltarex.Programming;
    using global::ObvaFen.Framework;
    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Device;
    using global::ObvaFen.Services.SystemManager.SystemConfig;
    using Teltarex.VsIde.AvrStudio.Debugging.Programming.Service;
    using Teltarex.VsIde.AvrStudio.Services.DeviceService;
    using Teltarex.VsIde.AvrStudio.Utils;
    using Microsoft.Win32;
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// Interaction logic for MemoryFileControl.xaml
    /// </summary>
    public partial class MemoryFileControl
    {
        #region Constants

        /// <summary>
        /// Registry module under which every instance stores its recent files and checkbox states;
        /// the key names inside it are set per memory type by the constructor.
        /// </summary>
        private const string RegistryModuleName = "Programming";

        #endregion

        #region Constructor

        public MemoryFileControl(IProgrammingLogic programmingLogic, string memoryType, IProgrammingDialog programmingDialog)
        {
            // This instance is used only to reach its device service for the device lookup below.
            ProgrammingData programmingData = new ProgrammingData();
            this.programmingDialog = programmingDialog;
            this.programmingLogic = programmingLogic;

            this.InitializeComponent();

            // A placeholder list of up to five entries, which the Loaded handler replaces with the
            // list read from the registry.
            this.comboFileName.DataContext = new MruList(5);

            string memoryTypeString = MemoryTypes.GetPresentationName(memoryType);

            // The device comes from the dialog's current device name, so the size label and
            // checkbox layout match that device at construction time.
            IDevice device = programmingData.deviceService.GetDeviceFromName(this.programmingDialog.CurrentDeviceName);
            ulong memoryTypeSize = device.GetMemorySize(memoryType);
            // XMEGA flash and SAMB SPI flash get their sizes from dedicated helpers; every other
            // case formats the device's reported size for this memory type.
            string memorySize;
            if (device.Family.Contains("XMEGA") && (memoryType == "prog"))
            {
                memorySize = ProgrammingDialogUtils.GetFlashSizeForXmegaDevices(device);
            }
            else if (device.Family.Contains("SAMB") && memoryType.Equals("spiflash"))
            {
                memorySize = ProgrammingDialogUtils.GetMemorySizeInBytesOrKiloBytes(ProgrammingDialogUtils.GetSpiFlashSizeForSambDevices(device));
            }
            else
            {
                memorySize = ProgrammingDialogUtils.GetMemorySizeInBytesOrKiloBytes(memoryTypeSize);
            }

            // For example, a presentation name "Flash" and a formatted size "32 KB" give the label
            // "Flash (32 KB)".
            this.MemoryTypePresentationName = memoryTypeString + " (" + memorySize + ")";

            // The registry key names use the presentation name before its spaces are removed, so a
            // spaced name keeps its spaces in the stored keys.
            this.registryFileMruList = memoryTypeString + "FileMruList";
            this.registryCheckboxVerify = memoryTypeString + "VerifyCheckboxValue";
            this.registryCheckboxErase = memoryTypeString + "EraseCheckboxValue";

            // Spaces are stripped because a WPF element Name must be a valid identifier and
            // rejects spaces.
            memoryTypeString = memoryTypeString.Replace(" ", string.Empty);
            this.comboFileName.Name = memoryTypeString;
            this.memoryType = memoryType;

            // The address and locked-programming boxes start unchecked and disabled;
            // FileNameUpdated and the device checks below enable them where they apply.
            this.checkProgramFromRam.IsChecked = false;
            this.AddressCheckBox.IsChecked = false;
            this.AddressCheckBox.IsEnabled = false;
            this.ProgLockedCheckBox.IsChecked = false;
            this.ProgLockedCheckBox.IsEnabled = false;
            this.checkVerifyProgramming.Content = "Verify " + MemoryTypes.GetPresentationName(memoryType) + " after programming";

            // The erase option is shown only for flash, user page, user signatures, SPI flash, and
            // EEPROM on XMEGA devices; every other memory type takes the else branch.
            if (memoryType.Equals("prog") || memoryType.Equals("user_page") || (memoryType.Equals("eeprom") && device.Family.Contains("XMEGA"))
                || memoryType.Equals("user_signatures") || memoryType.Equals("spiflash"))
            {
                this.checkErase.Visibility = Visibility.Visible;
                if (memoryType == "prog")
                {
                    // On ATmega and ATtiny the label speaks of erasing the whole device rather
                    // than only this memory.
                    if ((device.Family == "ATmega") || (device.Family == "ATtiny"))
                    {
                        this.checkErase.Content = "Erase device before programming";
                    }
                    else
                    {
                        this.checkErase.Content = "Erase " + MemoryTypes.GetPresentationName(memoryType) + " before programming";
                    }
                }
                else
                {
                    this.checkErase.Content = "Erase " + MemoryTypes.GetPresentationName(memoryType) + " before programming";
                }

                // This unchecked default is overwritten in the Loaded handler, which reads the
                // stored erase state whenever the box is visible.
                if (DeviceFamily.Is32BitARMDeviceFamily(device.Family))
                {
                    this.checkErase.IsChecked = false;
                }

                // Program-from-RAM stays visible only for flash on 32-bit ARM families other than
                // SAMD, SAML and Cortex-M7 parts.
                if (device.Family.StartsWith("SAMD") || device.Family.StartsWith("SAML") || device.Architecture.Equals("CORTEX-M7", StringComparison.InvariantCultureIgnoreCase) || !DeviceFamily.Is32BitARMDeviceFamily(device.Family) || memoryType != "prog")
                {
                    this.checkProgramFromRam.Visibility = Visibility.Collapsed;
                }

                // For SAMB SPI flash the erase box is checked and disabled, and the start-address
                // option is hidden.
                if (device.Family.Contains("SAMB") && memoryType.Equals("spiflash"))
                {
                    this.AddressCheckBox.Visibility = Visibility.Collapsed;
                    this.checkErase.IsChecked = true;
                    this.checkErase.IsEnabled = false;
                }
            }
            else
            {
                // Hidden keeps the erase box's layout space, while Collapsed removes the RAM
                // option from the layout.
                this.checkErase.Visibility = Visibility.Hidden;
                this.checkProgramFromRam.Visibility = Visibility.Collapsed;
            }

            // Locked programming is offered only for user signatures on AVR8X devices.
            if (device.Architecture.Equals("AVR8X", StringComparison.InvariantCultureIgnoreCase) && memoryType.Equals("user_signatures"))
            {
                this.ProgLockedCheckBox.Visibility = Visibility.Visible;
                this.ProgLockedCheckBox.IsEnabled = true;
            }
            else
            {
                this.ProgLockedCheckBox.Visibility = Visibility.Hidden;
            }

            // In 32-bit AVR devices, all supported memories are erased automatically, so the erase checkbox is disabled
            if (DeviceFamily.Is32BitAVRDeviceFamily(device.Family))
            {
                this.checkErase.IsEnabled = false;

                // display a comment for chip erase operation disabled checkbox
                if (memoryType == "prog" || memoryType == "flash")
                {
                    this.checkErase.ToolTip = MemoryTypes.GetPresentationName(this.MemoryType) + " pages is automatically erased before programmed";
                }
                else
                {
                    this.checkErase.ToolTip = MemoryTypes.GetPresentationName(this.MemoryType) + " is automatically erased before programmed";
                }

                // Without this a disabled checkbox would not show the tooltip that explains why it
                // is disabled.
                System.Windows.Controls.ToolTipService.SetShowOnDisabled(this.checkErase, true);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Registered under the name "MemoryTypePresentationName", which is the name a XAML binding
        /// has to use, not the field name.
        /// </summary>
        public static readonly DependencyProperty MemoryTypeProperty = DependencyProperty.Register(
            "MemoryTypePresentationName",
            typeof(string),
            typeof(MemoryFileControl));

        /// <summary>
        /// Set once by the constructor; the private setter keeps it read-only for callers.
        /// </summary>
        public string MemoryTypePresentationName
        {
            get
            {
                return (string)this.GetValue(MemoryTypeProperty);
            }

            private set
            {
                this.SetValue(MemoryTypeProperty, value);
            }
        }

        /// <summary>
        /// Tracks whether the current offset text parsed as a hex number; the offset step refuses
        /// to send a checked but invalid address.
        /// </summary>
        public static readonly DependencyProperty ValidOffsetAddressProperty = DependencyProperty.Register(
            "ValidOffsetAddress",
            typeof(bool),
            typeof(MemoryFileControl));

        public bool ValidOffsetAddress
        {
            get
            {
                return (bool)this.GetValue(ValidOffsetAddressProperty);
            }

            private set
            {
                this.SetValue(ValidOffsetAddressProperty, value);
            }
        }

        /// <summary>
        /// The raw memory type key, such as "prog" or "eeprom", as opposed to the presentation
        /// name.
        /// </summary>
        public string MemoryType
        {
            get
            {
                return this.memoryType;
            }
        }
        #endregion

        #region Static functions

        /// <summary>
        /// Generates a filter to return only supported memory files
        /// to be used in the Browse dialog
        /// </summary>
        /// <param name="memoryType">Filter supported memory for this particular memory</param>
        /// <param name="writeMode">Contains additional file types if in write mode</param>
        internal static string GetFileFilter(string memoryType, bool writeMode)
        {
            // The result is a pipe-separated list of description and pattern pairs, in the format
            // that the WPF file dialogs expect for their Filter.
            string fileFilter = string.Empty;

            if (memoryType != null)
            {
                if (memoryType.Equals("eeprom"))
                {
                    fileFilter += "Eeprom Files (.eep)|*.eep|";
                }
                else if (memoryType.Equals("user_signatures"))
                {
                    fileFilter += "Usersignatures File (.usersignatures)|*.usersignatures;*.hex|";
                }
                else if (memoryType.Equals("user_page"))
                {
                    fileFilter += "User Page (.userpage)|*.userpage|";
                }
                else if (memoryType.Equals("spiflash"))
                {
                    // SPI flash returns at once, offering only binary image types with no hex or
                    // all-files entry.
                    return "Binary image (.bin, .dat, .img )|*.bin;*.dat;*.img";
                }
                else if (writeMode)
                {
                    fileFilter += "Programming Files (.hex, .elf )|*.hex;*.elf|";
                }

                // For example, "eeprom" with writeMode false builds "Eeprom Files
                // (.eep)|*.eep|Intel Hex (.hex )|*.hex|Binary (.bin, .dat )|*.bin;*.dat|All Files
                // (*.*)|*.*".
                if (writeMode)
                {
                    fileFilter += "Intel Hex (.hex )|*.hex";
                    fileFilter += "|Elf Files (.elf)|*.elf";
                    fileFilter += "|Binary (.bin, .dat )|*.bin;*.dat";
                }
                else
                {
                    fileFilter += "Intel Hex (.hex )|*.hex";
                    fileFilter += "|Binary (.bin, .dat )|*.bin;*.dat";
                }

                fileFilter += "|All Files (*.*)|*.*";
            }
            else
            {
                // A null memory type yields only the all-files entry.
                fileFilter += "All Files (*.*)|*.*";
            }

            return fileFilter;
        }
        #endregion

        #region GUI events
        /// <summary>
        /// Browsing only fills the file name box; the dialog selection goes through the same path
        /// as a typed name.
        /// </summary>
        private void ButtonBrowse(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "Open file for programming",
                FileName = string.Empty,
                DefaultExt = ".hex",
                Filter = GetFileFilter(this.memoryType, true)
            };

            bool? result = dialog.ShowModal();

            if (result.HasValue && result.Value)
            {
                this.comboFileName.Text = dialog.FileName;
            }
        }
        private void ButtonProgramClicked(object sender, RoutedEventArgs e)
        {
            string inputFile = this.comboFileName.Text;
            MruList list = this.comboFileName.DataContext as MruList;
            if (null != list)
            {
                list.AddToList(inputFile);
            }

            this.comboFileName.SelectedIndex = 0;       // The file defined last is now the same as the first in the list
            bool verify = false;
            bool erase = false;
            // Erase is taken only from an enabled and visible box, so a disabled box, such as SAMB
            // SPI flash or 32-bit AVR memories, sends false even when it shows a check.
            if ((true == this.checkErase.IsEnabled) && this.checkErase.IsVisible)
            {
                if (this.checkErase.IsChecked.HasValue)
                {
                    erase = this.checkErase.IsChecked.Value;
                }
            }

            if (this.checkVerifyProgramming.IsChecked.HasValue)
            {
                verify = this.checkVerifyProgramming.IsChecked.Value;
            }

            if (Visibility.Visible == checkProgramFromRam.Visibility)
            {
                this.programmingLogic.SetProgramFlashFromRamProperty(this.checkProgramFromRam.IsChecked.GetValueOrDefault());
                if (this.checkProgramFromRam.IsChecked.GetValueOrDefault())
                {
                    if (!string.IsNullOrEmpty(this.ramAddressText.Text))
                    {
                        try
                        {
#pragma warning disable 6031
                            // The parse only checks the text; Convert.ToUInt32 with base 16
                            // accepts an optional "0x" prefix, and the original text is what gets
                            // sent.
                            Convert.ToUInt32(this.ramAddressText.Text, 16);
#pragma warning restore 6031
                        }
                        catch (Exception ex)
                        {
                            // A malformed or out-of-range RAM address shows a message and stops
                            // before any property past the RAM flag is sent or programming starts.
                            if ((ex is FormatException) || (ex is OverflowException) || (ex is ArgumentException))
                            {
                                IStatus status = new Status(23000, StatusSeverity.Information, "RAM address format is incorrect \nMust be written as 0x0000nnnn");
                                ATServiceProvider.StatusService.ReportStatusInteractive(status);
                                return;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    // Empty text skips validation and is passed on as an empty string.
                    this.programmingLogic.SetRamSnippetAddressProperty(this.ramAddressText.Text);
                }
            }

            if (Visibility.Visible == this.ProgLockedCheckBox.Visibility)
            {
                // Locked programming forces erase and verify off whatever their boxes show.
                if (true == this.ProgLockedCheckBox.IsChecked)
                {
                    erase = false;
                    verify = false;
                }

                this.programmingLogic.SetProgramLockedDeviceProperty(true == this.ProgLockedCheckBox.IsChecked);
            }

            // When the offset step rejects the address, the options already sent above stay set,
            // but Program is not called.
            if (!this.SetAddressSpaceOffsetIfEnabled())
            {
                return;
            }

            this.programmingLogic.Program(this.memoryType, inputFile, erase, verify);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The MRU list stored in the registry replaces the placeholder, and the newest entry
            // is selected when any exist.
            this.comboFileName.DataContext = RegistrySettings.GetRegistryMruList(RegistryModuleName, this.registryFileMruList, 5);
            if (this.comboFileName.Items.Count > 0)
            {
                this.comboFileName.SelectedIndex = 0;
            }

            if (Visibility.Visible == this.checkErase.Visibility)
            {
                // The stored state defaults to checked when no value exists, and it overrides the
                // constructor's default for a visible box.
                this.checkErase.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, this.registryCheckboxErase, true);
            }

            if (Visibility.Visible == this.checkVerifyProgramming.Visibility)
            {
                this.checkVerifyProgramming.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, this.registryCheckboxVerify, true);
            }

            // When a project is loaded and used, its output file replaces the MRU selection for
            // flash, and the same file with an .img extension is used for SPI flash, such as
            // "app.elf" becoming "app.img".
            if (this.programmingDialog.UseProject
                && this.programmingDialog.ProjectLoaded
                && (false == string.IsNullOrEmpty(ProgrammingDialog.GetProjectOutputFile())))
            {
                string outputfile = ProgrammingDialog.GetProjectOutputFile();
                if ((this.memoryType == "prog") || (this.memoryType == "flash"))
                {
                    this.comboFileName.Text = outputfile;
                }
                else if (this.memoryType == "spiflash")
                {
                    this.comboFileName.Text = System.IO.Path.ChangeExtension(outputfile, "img");
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves what Loaded restored, under the same per-memory-type keys, so each memory type
            // keeps its own history and choices.
            RegistrySettings.SetRegistryMruList(RegistryModuleName, this.registryFileMruList, this.comboFileName.DataContext as MruList);

            if (Visibility.Visible == this.checkErase.Visibility)
            {
                RegistrySettings.SetRegistrySetting(RegistryModuleName, this.registryCheckboxErase, this.checkErase.IsChecked.GetValueOrDefault());
            }

            if (Visibility.Visible == this.checkVerifyProgramming.Visibility)
            {
                RegistrySettings.SetRegistrySetting(RegistryModuleName, this.registryCheckboxVerify, this.checkVerifyProgramming.IsChecked.GetValueOrDefault());
            }
        }

        private void ButtonVerifyClicked(object sender, RoutedEventArgs e)
        {
            string inputFile = this.comboFileName.Text;
            MruList list = this.comboFileName.DataContext as MruList;
            if (null != list)
            {
                list.AddToList(inputFile);
            }

            // The file is added to the MRU list before the offset check, so it stays in the
            // history even when verifying is refused.
            if (!this.SetAddressSpaceOffsetIfEnabled())
            {
                return;
            }

            this.comboFileName.SelectedIndex = 0;       // The file defined last is now the same as the first in the list
            this.programmingLogic.Verify(this.memoryType, inputFile);
        }

        private void ButtonReadClicked(object sender, RoutedEventArgs e)
        {
            // The read result is saved to whatever path the user picks; Read is called only when
            // the dialog returns true.
            SaveFileDialog outputfile = new SaveFileDialog
            {
                // Set some default properties
                Title = "Save As",
                FileName = "Document",     // Default file name
                DefaultExt = "hex", // Default file extension,
                Filter = GetFileFilter(this.memoryType, false)
            };

            bool? result = outputfile.ShowModal();
            if (result.HasValue && result.Value)
            {
                this.programmingLogic.Read(this.memoryType, outputfile.FileName);
            }
        }

        /// <summary>
        /// Sends the start address only when both address controls are visible: 0 when disabled
        /// (non-binary file), the first segment's start when unchecked, else the typed value.
        /// False when the typed value is no valid address.
        /// </summary>
        private bool SetAddressSpaceOffsetIfEnabled()
        {
            if ((Visibility.Visible != this.moduleAddressText.Visibility) || (Visibility.Visible != this.AddressCheckBox.Visibility))
            {
                return true;
            }

            // A disabled box means a non-binary file, so the offset sent is 0.
            if (!this.AddressCheckBox.IsEnabled)
            {
                this.offsetAddress = 0;
            }
            else
            {
                if (this.AddressCheckBox.IsChecked != true)
                {
                    // An unchecked box sends the start of the first merged segment, the same value
                    // FileNameUpdated fills in as a suggestion.
                    this.offsetAddress = GetDefaultAddress();
                }
                else
                {
                    // An invalid typed address shows a message and sends nothing, and the callers
                    // then stop before programming or verifying.
                    if (!this.ValidOffsetAddress)
                    {
                        IStatus status = new Status(23000, StatusSeverity.Information, "Address format is incorrect!\n It must be written as a hexadecimal number.");
                        ATServiceProvider.StatusService.ReportStatusInteractive(status);
                        return false;
                    }
                }
            }

            // When the box is checked and valid, offsetAddress holds the value that
            // ModuleAddressText_OnTextChanged parsed on the last edit.
            this.programmingLogic.SetAddressSpaceOffsetProperty(this.offsetAddress);
            return true;
        }

        private void FileNameUpdated(object sender, EventArgs e)
        {
            // Only .bin and .dat names enable the address option, because those formats carry no
            // addresses of their own.
            if ((System.IO.Path.GetExtension(this.comboFileName.Text) == ".bin") || (System.IO.Path.GetExtension(this.comboFileName.Text) == ".dat"))
            {
                this.AddressCheckBox.IsEnabled = true;
                if (string.IsNullOrEmpty(this.moduleAddressText.Text))
                {
                    // For example, a first segment starting at 0x400000 fills in "0x400000"; text
                    // the user already typed is left alone.
                    this.moduleAddressText.Text = string.Format("0x{0:X}", this.GetDefaultAddress());
                }
            }
            else
            {
                // An empty name leaves the address option as it is, while any other extension
                // unchecks and disables it.
                if (!string.IsNullOrEmpty(this.comboFileName.Text))
                {
                    this.AddressCheckBox.IsChecked = false;
                    this.AddressCheckBox.IsEnabled = false;
                }
            }
        }

        private void ModuleAddressText_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                // Each edit reparses the whole text as hex with an optional "0x" prefix, so
                // ValidOffsetAddress always reflects the current text.
                this.offsetAddress = Convert.ToUInt64(this.moduleAddressText.Text, 16);
                this.ValidOffsetAddress = true;
            }
            catch (Exception ex)
            {
                // Bad input resets the offset to 0 and marks it invalid; any other exception is
                // rethrown.
                if ((ex is FormatException) || (ex is OverflowException) || (ex is ArgumentOutOfRangeException))
                {
                    this.ValidOffsetAddress = false;
                    this.offsetAddress = 0;
                    return;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the start of the first merged segment of the "base" address space for the
        /// segment type derived from this memory type, or 0 when there are none.
        /// </summary>
        private ulong GetDefaultAddress()
        {
            var segments = this.programmingLogic.Device.GetAddressSpaceSegmentsMerged(
                "base",
                this.memoryType.GetValidMemorySegmentType());

            if (segments.Count > 0)
            {
                return segments[0].Start;
            }

            return 0;
        }
        #endregion

        #region Members

        private readonly IProgrammingDialog programmingDialog;
        private readonly IProgrammingLogic programmingLogic;
        private readonly string registryFileMruList;
        private readonly string registryCheckboxVerify;
        private readonly string registryCheckboxErase;
        private readonly string memoryType;
        /// <summary>
        /// Shared between the text-changed handler, which writes the parsed value, and the offset
        /// step, which sends it.
        /// </summary>
        private ulong offsetAddress;

        #endregion

        private void ProgLockedCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // Checking the locked option unchecks and disables both erase and verify, and
            // unchecking it checks and enables both again.
            this.checkErase.IsChecked = !this.ProgLockedCheckBox.IsChecked.Value;
            this.checkErase.IsEnabled = !this.ProgLockedCheckBox.IsChecked.Value;
            this.checkVerifyProgramming.IsChecked = !this.ProgLockedCheckBox.IsChecked.Value;
            this.checkVerifyProgramming.IsEnabled = !this.ProgLockedCheckBox.IsChecked.Value;
        }
    }
}
