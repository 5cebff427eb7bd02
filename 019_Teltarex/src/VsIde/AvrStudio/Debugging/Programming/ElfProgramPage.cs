/*
 * Lets the user pick an ELF file, shows which memories it holds, and programs or verifies the
 * chosen memories through the programming logic supplied by the host dialog; a second set of
 * controls builds a new ELF from separate flash, EEPROM and user-signature files. On first load
 * the page takes the dialog from Tag, resolves the device, adds one checkbox per supported memory
 * type, and restores MRU file lists and checkbox states from the registry; on unload it writes
 * them back. Whenever a file path changes, SetFileInfoText asks a temporary programming target to
 * describe the file and enables only the checkboxes whose memory names appear in that description.
 * The runEventhandler flag is cleared around code that sets combo text itself, so the guarded
 * TextChanged handlers do not repeat the file lookup.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using Teltarex.Programming;
    using global::ObvaFen.Framework;
    using global::ObvaFen.Services.Device;
    using global::ObvaFen.Services.UI;
    using Teltarex.VsIde.AvrStudio.Services.TargetService;
    using Teltarex.VsIde.AvrStudio.Utils;
    using Microsoft.Win32;
    using ProgrammingDataServices;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Needed for simplicity")]
    public partial class ElfProgramPage : Page
    {
        /// <summary>
        /// All values on this page are stored under this one registry module; each combo box has
        /// its own MRU value name below.
        /// </summary>
        private const string RegistryModuleName = "Programming";
        private const string RegistryFileMruList = "ElfProgFileMruList";
        private const string RegistryFlashFileMruListProductionFile = "FlashProgFIleMruListProduction";
        private const string RegistryEepromFileMruListProductionFile = "EepromProgFIleMruListProduction";
        private const string RegistryUserSignatureFileMruListProductionFile = "UserSignatureProgFIleMruListProduction";

        // AVR Programming
        private const string RegistryCheckboxVerifyMem = "ElfProgVerifyMem";
        /// <summary>
        /// Value names for the three option checkboxes; on load each one defaults to true when no
        /// value is stored.
        /// </summary>
        private const string RegistryCheckboxVerifySign = "ElfProgVerifySign";
        private const string RegistryCheckboxErase = "ElfProgErase";
        //flag to ensure that the event handler is not executed multiple times
        private bool runEventhandler = true;

        /// <summary>
        /// Interface for the programming logic
        /// </summary>
        private IProgrammingLogic programmingLogic;

        /// <summary>
        /// Interface for dialog controling the GUI
        /// </summary>
        private IProgrammingDialog programmingDialog;

        /// <summary>
        /// Set during the first Page_Loaded from the dialog; AddMemoryTypes and SetFileInfoText
        /// depend on them, so file checks are only meaningful after that load.
        /// </summary>
        private IKnownTool selectedTarget;
        private IDevice device;
        /// <summary>
        /// Makes dialog lookup, checkbox creation and checkbox restore happen once, while the MRU
        /// lists are reloaded on every Loaded event.
        /// </summary>
        private bool isPageLoaded;

        /// <summary>
        /// Each combo box starts with an empty five-entry MRU list until Page_Loaded replaces it
        /// with the stored one. The signature checkbox shares CheckBoxChecked with the generated
        /// memory checkboxes, so toggling it also updates whether Verify is enabled. The tooltip
        /// text shows only the link's host name.
        /// </summary>
        public ElfProgramPage()
        {
            this.InitializeComponent();
            this.comboFileName.DataContext = new MruList(5);
            this.Combo_Flash.DataContext = new MruList(5);
            this.Combo_Eeprom.DataContext = new MruList(5);
            this.Combo_UserSignature.DataContext = new MruList(5);
            this.checkVerifySignature.Checked += this.CheckBoxChecked;
            this.checkVerifySignature.Unchecked += this.CheckBoxChecked;
            this.hyperLinkProgrammingCenter.NavigateUri = new Uri("https://www.programming-center.example/programming/");
            ToolTip toolTip = new ToolTip();
            toolTip.Content = new Label() { Content = string.Format("Link to {0}", this.hyperLinkProgrammingCenter.NavigateUri.Host) };
            this.ProgrammingCenterTextBlock.ToolTip = toolTip;
        }

        /// <summary>
        /// Keyed by checkbox Name, which is the memory type string, and rebuilt on every get;
        /// ToDictionary would throw on a duplicate name, and AddMemoryTypes adds each type at most
        /// once.
        /// </summary>
        internal IDictionary<string, CheckBox> CheckBoxes
        {
            get
            {
                return this.stackPanelCheckBoxes.Children.OfType<CheckBox>().ToDictionary((CheckBox checkbox) => { return checkbox.Name; }, (CheckBox checkbox) => { return checkbox; });
            }
        }

        /// <summary>
        /// Fuses and lockbits are offered only when the device has the matching register; the other
        /// three types are offered when the programming logic reports support. The list order sets
        /// the checkbox order in the panel. Needs device and programmingLogic set first.
        /// </summary>
        private void AddMemoryTypes()
        {
            var memoryTypes = new List<string> { "prog", "eeprom", "user_signatures", "fuses", "lockbits" };

            foreach (var type in memoryTypes)
            {
                if (type == "fuses")
                {
                    if (this.device.HasRegister("Fuses"))
                    {
                        this.AddCheckBox(type);
                    }
                }
                else if (type == "lockbits")
                {
                    if (this.device.HasRegister("Lockbits"))
                    {
                        this.AddCheckBox(type);
                    }
                }
                else
                {
                    if (this.programmingLogic.IsMemoryTypeSupported(type))
                    {
                        this.AddCheckBox(type);
                    }
                }
            }
        }

        /// <summary>
        /// The checkbox Name is the memory type string, later reused as the registry value name and
        /// as the MemoryOperation name. The tooltip explains a disabled box, so it is allowed to
        /// show while disabled; Enable_Checkboxes switches it on for disabled boxes and off for
        /// enabled ones. Boxes start unchecked.
        /// </summary>
        private void AddCheckBox(string memoryType)
        {
            var checkbox = new CheckBox { Name = memoryType, Content = global::ObvaFen.Services.Device.MemoryTypes.GetPresentationName(memoryType), Margin = new Thickness(3, 0, 3, 3), IsChecked = false };
            checkbox.Checked += this.CheckBoxChecked;
            checkbox.Unchecked += this.CheckBoxChecked;
            this.stackPanelCheckBoxes.Children.Add(checkbox);
            ToolTipService.SetShowOnDisabled(checkbox, true);
            checkbox.ToolTip = "File does not contain data for " + global::ObvaFen.Services.Device.MemoryTypes.GetPresentationName(memoryType);
        }

        /// <summary>
        /// The flag is cleared first so that selecting the stored combo entries does not trigger
        /// file lookups through TextChanged.
        /// </summary>
        internal void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.runEventhandler = false;
            this.SetRegistrySetting(this.comboFileName, ElfProgramPage.RegistryFileMruList);
            this.SetRegistrySetting(this.Combo_Flash, ElfProgramPage.RegistryFlashFileMruListProductionFile);
            this.SetRegistrySetting(this.Combo_Eeprom, ElfProgramPage.RegistryEepromFileMruListProductionFile);
            this.SetRegistrySetting(this.Combo_UserSignature, ElfProgramPage.RegistryUserSignatureFileMruListProductionFile);

            if (!this.isPageLoaded)
            {
                // The dialog must arrive through Tag; without it none of the logic, target or
                // device fields are set.
                this.programmingDialog = this.Tag as IProgrammingDialog;
                if (this.programmingDialog == null)
                {
                    return; // can't do anything without this
                }
                // ProgrammingData is used only for its device service, to resolve the device
                // object from the dialog's current device name.
                var programmingData = new ProgrammingData();
                this.programmingDialog.StatusText = "OK";
                this.programmingDialog.Progress = 0;
                this.programmingLogic = this.programmingDialog.ProgrammingLogic;
                this.selectedTarget = this.programmingDialog.CurrentTool;
                this.device = programmingData.deviceService.GetDeviceFromName(this.programmingDialog.CurrentDeviceName);

                // Checkboxes must exist before SetFileInfoText, because Enable_Checkboxes enables
                // or disables whatever is in the panel at that moment.
                this.AddMemoryTypes();
                var filepath = this.comboFileName.Text;
                this.SetFileInfoText(filepath, null);

                // Called directly with null arguments to set the Program and Verify buttons from
                // the state left by the file check, before any saved states are restored.
                this.CheckBoxChecked(null, null);
                this.runEventhandler = true;
                // The flag is back on before states are restored, and setting IsChecked raises the
                // Checked/Unchecked handlers, which update the buttons again.
                this.LoadCheckBoxState(this.stackPanelCheckBoxes);
                this.LoadCheckBoxState(this.stackPanelCheckBoxesSave);

                // Load checkboxes
                this.checkVerifyProgramming.IsChecked = RegistrySettings.GetRegistrySetting(ElfProgramPage.RegistryModuleName, ElfProgramPage.RegistryCheckboxVerifyMem, true);

                // Erase and signature verification also default to true when nothing is stored
                // yet.
                this.checkEraseDevice.IsChecked = RegistrySettings.GetRegistrySetting(ElfProgramPage.RegistryModuleName, ElfProgramPage.RegistryCheckboxErase, true);

                this.checkVerifySignature.IsChecked = RegistrySettings.GetRegistrySetting(ElfProgramPage.RegistryModuleName, ElfProgramPage.RegistryCheckboxVerifySign, true);
            }

            this.isPageLoaded = true;
            this.runEventhandler = true;
        }

        /// <summary>
        /// Replaces the combo's list with the stored one of up to five entries and selects the
        /// first, so the combo text shows that entry; with an empty list nothing is selected.
        /// </summary>
        private void SetRegistrySetting(ComboBox comboBox, string registrySettingName)
        {
            comboBox.DataContext = RegistrySettings.GetRegistryMruList(ElfProgramPage.RegistryModuleName, registrySettingName, 5);
            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The flag is off while SaveFilePath resets the selection, so the changed text does not
        /// start file lookups. Checkbox states and the three options are saved afterwards; a null
        /// IsChecked on an option is stored as true.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            this.runEventhandler = false;
            this.SaveFilePath(this.comboFileName, ElfProgramPage.RegistryFileMruList);
            this.SaveFilePath(this.Combo_Flash, ElfProgramPage.RegistryFlashFileMruListProductionFile);
            this.SaveFilePath(this.Combo_Eeprom, ElfProgramPage.RegistryEepromFileMruListProductionFile);
            this.SaveFilePath(this.Combo_UserSignature, ElfProgramPage.RegistryUserSignatureFileMruListProductionFile);
            this.runEventhandler = true;

            this.UnloadCheckBoxState(this.stackPanelCheckBoxes);
            this.UnloadCheckBoxState(this.stackPanelCheckBoxesSave);

            // Save checkbox settings
            RegistrySettings.SetRegistrySetting(
                ElfProgramPage.RegistryModuleName,
                ElfProgramPage.RegistryCheckboxErase,
                this.checkEraseDevice.IsChecked.HasValue ? this.checkEraseDevice.IsChecked.Value : true);

            RegistrySettings.SetRegistrySetting(
                ElfProgramPage.RegistryModuleName,
                ElfProgramPage.RegistryCheckboxVerifyMem,
                this.checkVerifyProgramming.IsChecked.HasValue ? this.checkVerifyProgramming.IsChecked.Value : true);

            RegistrySettings.SetRegistrySetting(
                ElfProgramPage.RegistryModuleName,
                ElfProgramPage.RegistryCheckboxVerifySign,
                this.checkVerifySignature.IsChecked.HasValue ? this.checkVerifySignature.IsChecked.Value : true);
        }

        /// <summary>
        /// Cast&lt;CheckBox&gt; requires every child of the panel to be a CheckBox. Boxes in the
        /// indeterminate state are skipped; each remaining box reads the value named by its Name,
        /// defaulting to unchecked, so names in both panels share one registry namespace with the
        /// other values.
        /// </summary>
        private void LoadCheckBoxState(StackPanel stackPanel)
        {
            var temp = stackPanel.Children.Cast<CheckBox>()
                .Where(element => element.IsChecked.HasValue);
            foreach (CheckBox checkbox in temp)
            {
                checkbox.IsChecked = RegistrySettings.GetRegistrySetting(ElfProgramPage.RegistryModuleName, checkbox.Name, false);
            }
        }

        /// <summary>
        /// Mirror of LoadCheckBoxState: each box with a definite state writes that state under its
        /// Name.
        /// </summary>
        private void UnloadCheckBoxState(StackPanel stackPanel)
        {
            var temp = stackPanel.Children.Cast<CheckBox>()
                .Where(element => element.IsChecked.HasValue);
            foreach (var checkbox in temp)
            {
                RegistrySettings.SetRegistrySetting(ElfProgramPage.RegistryModuleName, checkbox.Name, checkbox.IsChecked.HasValue ? checkbox.IsChecked.Value : true);
            }
        }

        /// <summary>
        /// A non-empty combo text is added to the MRU list and the first entry selected before the
        /// whole list is written; with empty text the current list is written unchanged.
        /// </summary>
        private void SaveFilePath(ComboBox comboboxName, String registryFileList)
        {
            var newFile = comboboxName.Text;
            if (newFile != string.Empty)
            {
                if (comboboxName.DataContext is MruList)
                {
                    (comboboxName.DataContext as MruList).AddToList(newFile);
                }

                comboboxName.SelectedIndex = 0;
            }

            RegistrySettings.SetRegistryMruList(ElfProgramPage.RegistryModuleName, registryFileList, comboboxName.DataContext as MruList);
        }

        /// <summary>
        /// The chosen file goes into the MRU list with the flag off, so the selection change does
        /// not re-run the file lookup. Unset option boxes count as false.
        /// </summary>
        private void ProgramButton_Click(object sender, RoutedEventArgs e)
        {
            this.runEventhandler = false;
            String selectedFile = this.comboFileName.Text;
            if (this.comboFileName.DataContext is MruList)
            {
                (this.comboFileName.DataContext as MruList).AddToList(selectedFile);
            }

            this.comboFileName.SelectedIndex = 0;
            this.runEventhandler = true;

            bool eraseDevice = false;
            bool verifyAfterProgramming = false;
            bool verifySignature = false;
            if (this.checkEraseDevice.IsChecked.HasValue)
            {
                eraseDevice = this.checkEraseDevice.IsChecked.Value;
            }

            if (this.checkVerifyProgramming.IsChecked.HasValue)
            {
                verifyAfterProgramming = this.checkVerifyProgramming.IsChecked.Value;
            }

            if (this.checkVerifySignature.IsChecked.HasValue)
            {
                verifySignature = this.checkVerifySignature.IsChecked.Value;
            }

            // A checked signature box adds a verify-only operation first; then each checked memory
            // box adds a program operation whose Verify follows the verify option. Example:
            // signature, prog and eeprom checked with verify on gives signatures (verify), prog
            // (program+verify), eeprom (program+verify).
            var memories = new List<MemoryOperation>();
            if (verifySignature)
            {
                var memory = new MemoryOperation
                {
                    MemoryName = "signatures",
                    Program = false,
                    Verify = true
                };
                memories.Add(memory);
            }

            memories.AddRange(this.stackPanelCheckBoxes.Children.Cast<CheckBox>().Where(element => element.IsChecked.HasValue && element.IsChecked.Value && element.Name != "signatures")
                .Select(element => new MemoryOperation { MemoryName = element.Name, Program = true, Verify = verifyAfterProgramming }));

            this.programmingLogic.ProgramMemories(memories, selectedFile, eraseDevice);
        }

        /// <summary>
        /// Same MRU handling as ProgramButton_Click, then sends only memory names: signatures first
        /// when that box is checked, followed by each checked memory box in panel order.
        /// </summary>
        private void VerifyButton_Click(object sender, RoutedEventArgs e)
        {
            this.runEventhandler = false;
            String selectedFile = this.comboFileName.Text;
            if (this.comboFileName.DataContext is MruList)
            {
                (this.comboFileName.DataContext as MruList).AddToList(selectedFile);
            }

            this.comboFileName.SelectedIndex = 0;
            this.runEventhandler = true;

            var memories = new List<string>();
            if (this.checkVerifySignature.IsChecked.HasValue)
            {
                if (this.checkVerifySignature.IsChecked.Value)
                {
                    memories.Add("signatures");
                }
            }

            memories.AddRange(this.stackPanelCheckBoxes.Children.Cast<CheckBox>().Where(element => element.IsChecked.HasValue && element.IsChecked.Value).Select(element => element.Name));
            this.programmingLogic.VerifyMemories(memories, selectedFile);
        }

        /// <summary>
        /// The file lookup runs once explicitly after the dialog, even if it was cancelled, so the
        /// info text always matches the current combo text.
        /// </summary>
        private void ButtonBrowse(object sender, RoutedEventArgs e)
        {
            //to avoid executing the event handler of ComboFileName_DropDwonClosed and not updating file info text
            this.runEventhandler = false;
            OpenFileDialog openFileDialog = new OpenFileDialog { Title = "Open file for programming", FileName = string.Empty, DefaultExt = ".elf", Filter = "Elf Files (.ELF)|*.elf" };
            if (openFileDialog.ShowModal() == true)
            {
                this.comboFileName.Text = openFileDialog.FileName;
            }

            var filepath = this.comboFileName.Text;
            this.SetFileInfoText(filepath, null);
            this.runEventhandler = true;
        }

        /// <summary>
        /// Program needs at least one memory box; Verify is also allowed with only the signature
        /// box checked, since VerifyButton_Click then sends just signatures.
        /// </summary>
        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            this.Program.IsEnabled = this.AnyChecked();
            this.Verify.IsEnabled = this.AnyChecked() || (this.checkVerifySignature.IsChecked.HasValue && this.checkVerifySignature.IsChecked.Value);
        }

        private bool AnyChecked()
        {
            return this.stackPanelCheckBoxes.Children.Cast<CheckBox>().Any(element => element.IsChecked.HasValue && element.IsChecked.Value);
        }

        /// <summary>
        /// Matching is by substring: a box is enabled when its memory type's presentation name
        /// appears anywhere in the description. Example: if the description contains the names for
        /// prog and eeprom but not fuses, those two boxes are enabled and the fuses box is disabled
        /// with its tooltip on. Every memory box is unchecked here; the signature box keeps its
        /// checked state only when it was already enabled.
        /// </summary>
        private void Enable_Checkboxes(string fileinfo)
        {
            if (fileinfo.Contains(global::ObvaFen.Services.Device.MemoryTypes.GetPresentationName("signatures")) == true)
            {
                if (this.checkVerifySignature.IsEnabled == false)
                {
                    this.checkVerifySignature.IsEnabled = true;
                    this.checkVerifySignature.IsChecked = false;
                }
            }
            else
            {
                this.checkVerifySignature.IsEnabled = false;
                this.checkVerifySignature.IsChecked = false;
            }

            // The loop cast again assumes the panel holds only CheckBox children.
            foreach (CheckBox uChkbox in this.stackPanelCheckBoxes.Children)
            {
                if (fileinfo.Contains(global::ObvaFen.Services.Device.MemoryTypes.GetPresentationName(uChkbox.Name)) == true)
                {
                    uChkbox.IsEnabled = true;
                    uChkbox.IsChecked = false;
                    ToolTipService.SetIsEnabled(uChkbox, false);
                }
                else
                {
                    uChkbox.IsEnabled = false;
                    uChkbox.IsChecked = false;
                    ToolTipService.SetIsEnabled(uChkbox, true);
                }
            }
        }

        /// <summary>
        /// Used when the selected file does not exist: every memory box and the signature box end
        /// up disabled, unchecked and, for memory boxes, with the explanatory tooltip on.
        /// </summary>
        private void Disable_Checkboxes()
        {
            this.checkVerifySignature.IsEnabled = false;
            this.checkVerifySignature.IsChecked = false;
            foreach (CheckBox uChkbox in this.stackPanelCheckBoxes.Children)
            {
                uChkbox.IsEnabled = false;
                uChkbox.IsChecked = false;
                ToolTipService.SetIsEnabled(uChkbox, true);
            }
        }

        /// <summary>
        /// Not guarded by the flag, so closing the drop-down always refreshes the info; the flag is
        /// off only to stop a nested TextChanged from repeating the lookup.
        /// </summary>
        private void ComboFileName_DropDownClosed(object sender, EventArgs e)
        {
            this.runEventhandler = false;
            var filepath = this.comboFileName.Text;
            this.SetFileInfoText(filepath, null);
            this.runEventhandler = true;
        }

        /// <summary>
        /// Two modes. With a checkbox (production file combos) only that box is enabled or disabled
        /// by file existence, and no description is fetched. Without one, the file is described for
        /// the main ELF section and all checkboxes follow the description.
        /// </summary>
        private void SetFileInfoText(string path, CheckBox checkBox)
        {
            if (File.Exists(path))
            {
                if (checkBox != null)
                {
                    checkBox.IsEnabled = true;
                    return;
                }

                string description;
                // A new programming target is created per call, given the device architecture as
                // TargetPlatform, and released after its description has been used.
                var programmingTarget = this.selectedTarget.CreateProgrammingTarget();
                var properties = new Dictionary<string, object>();
                properties["TargetPlatform"] = this.device.Architecture;
                programmingTarget.AddProgrammingProperties(properties);
                programmingTarget.GetBinaryContentDescription(out description, path);

                this.FileInfoText.Text = description;
                this.Enable_Checkboxes(description);
                this.selectedTarget.DeleteProgrammingTarget(programmingTarget);
            }
            else
            {
                this.FileInfoText.Text = "File: " + this.comboFileName.Text + " Not found";
                if (checkBox != null)
                {
                    checkBox.IsEnabled = false;
                    checkBox.IsChecked = false;
                }
                else
                {
                    this.Disable_Checkboxes();
                }
            }
        }

        /// <summary>
        /// Runs on every text change while the flag is set, so typing a path re-checks the file on
        /// each keystroke.
        /// </summary>
        private void ComboFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.runEventhandler)
            {
                return;
            }

            var filepath = this.comboFileName.Text;
            this.SetFileInfoText(filepath, null);
        }

        /// <summary>
        /// Browse buttons pass a file filter, which makes HandleUserChange open a file dialog; the
        /// drop-down and text handlers below pass an empty filter and only re-check file existence.
        /// </summary>
        private void ButtonBrowseFlash(object sender, RoutedEventArgs e)
        {
            this.HandleUserChange(MemoryFileControl.GetFileFilter("flash", false), this.checkFlash, this.Combo_Flash);
        }

        private void ButtonBrowseEeprom(object sender, RoutedEventArgs e)
        {
            this.HandleUserChange(MemoryFileControl.GetFileFilter("eeprom", false), this.checkEeprom, this.Combo_Eeprom);
        }

        private void ButtonUserSignature(object sender, RoutedEventArgs e)
        {
            this.HandleUserChange(MemoryFileControl.GetFileFilter("user_signatures", false), this.checkUserSignature, this.Combo_UserSignature);
        }

        private void ComboFlashFileName_DropDownClosed(object sender, EventArgs e)
        {
            this.HandleUserChange(string.Empty, this.checkFlash, this.Combo_Flash);
        }

        private void ComboFlashFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.runEventhandler)
            {
                this.HandleUserChange(string.Empty, this.checkFlash, this.Combo_Flash);
            }
        }

        private void ComboEepromFileName_DropDownClosed(object sender, EventArgs e)
        {
            this.HandleUserChange(string.Empty, this.checkEeprom, this.Combo_Eeprom);
        }

        private void ComboEepromFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.runEventhandler)
            {
                this.HandleUserChange(string.Empty, this.checkEeprom, this.Combo_Eeprom);
            }
        }

        private void ComboUserSignatureFileName_DropDownClosed(object sender, EventArgs e)
        {
            this.HandleUserChange(string.Empty, this.checkUserSignature, this.Combo_UserSignature);
        }

        private void ComboUserSignatureFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.runEventhandler)
            {
                this.HandleUserChange(string.Empty, this.checkUserSignature, this.Combo_UserSignature);
            }
        }

        /// <summary>
        /// An empty or whitespace filter skips the dialog. The result for the given checkbox is
        /// enabled when the combo's file exists, otherwise disabled and unchecked.
        /// </summary>
        private void HandleUserChange(string filter, CheckBox checkBox, ComboBox comboBox)
        {
            //to avoid executing the event handler of ComboFileName_DropDwonClosed and not updating file info text
            this.runEventhandler = false;
            if (!String.IsNullOrWhiteSpace(filter))
            {
                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = filter };
                if (openFileDialog.ShowModal() == true)
                {
                    comboBox.Text = openFileDialog.FileName;
                }
            }

            var text = comboBox.Text;
            this.SetFileInfoText(text, checkBox);
            this.runEventhandler = true;
        }

        /// <summary>
        /// Uses the Windows Forms save dialog; on anything other than OK the flag is restored and
        /// nothing is created.
        /// </summary>
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            this.runEventhandler = false;
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog { Filter = "Elf Files(*.elf)|*.elf|All Files (*.*)|*.*" };
            if (saveFileDialog.ShowModal() != System.Windows.Forms.DialogResult.OK)
            {
                this.runEventhandler = true;
                return;
            }

            this.CreateElf(saveFileDialog.FileName);
            this.runEventhandler = true;
        }

        /// <summary>
        /// The five production checkboxes are read with null treated as false and handed, with the
        /// three file paths, to ProductionFileCreator along with the page's Dispatcher. Any
        /// exception is caught and its message written to the dialog log instead of propagating, so
        /// a failed build leaves the page usable.
        /// </summary>
        private void CreateElf(string elfPath)
        {
            try
            {
                this.programmingDialog.AddLogText("\nCreating elf file at " + elfPath);
                bool isFlashRequired = this.checkFlash.IsChecked.GetValueOrDefault();
                bool isEePromRequired = this.checkEeprom.IsChecked.GetValueOrDefault();
                bool isFusesRequired = this.checkFuses.IsChecked.GetValueOrDefault();
                bool isLockbitRequired = this.checkLock.IsChecked.GetValueOrDefault();
                bool isUserSignRequired = this.checkUserSignature.IsChecked.GetValueOrDefault();
                ProductionFileCreator productionFileCreator = new ProductionFileCreator(this.device, this.programmingLogic, this.Dispatcher)
                {
                    FlashFilePath = this.Combo_Flash.Text,
                    EepromFilePath = this.Combo_Eeprom.Text,
                    UserSignatureFilePath = this.Combo_UserSignature.Text,
                    IsFlashRequired = isFlashRequired,
                    IsEePromRequired = isEePromRequired,
                    IsFusesRequired = isFusesRequired,
                    IsLockReuired = isLockbitRequired,
                    IsUserSignatureRequired = isUserSignRequired
                };
                productionFileCreator.CreateElf(elfPath);
                this.programmingDialog.AddLogText("\nCreated elf file at " + elfPath);
            }
            catch (Exception except)
            {
                this.programmingDialog.AddLogText("\nFailed to Create elf file at " + elfPath);
                this.programmingDialog.AddLogText("\n" + except.Message);
            }
        }

        /// <summary>
        /// Hands the link's URI to Process.Start and marks the event handled so the page itself
        /// does not navigate.
        /// </summary>
        private void NavigateToProgrammingCenter(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()));
            e.Handled = true;
        }
    }
}
