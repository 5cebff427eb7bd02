/*
 * Shows one group of device registers (fuses, lock bits or GPNVM bits) in two linked lists: whole
 * registers in guiRegisters and the named bit fields carved out of them in guiRegisterValueFields.
 * Edits to a field are merged into its register through the field's Mask
 * (UpdateRegistersFromRegisterValues), and register contents are sliced back into fields
 * (UpdateRegisterValuesFromRegisters). Each register carries Value, KnownValue, KnownValidMask and
 * ModifiedMask; read, program and verify go through ProgrammingLogic and end in
 * dispatcher-marshalled callbacks that set these masks and then refresh the fields. Page_Loaded
 * must run before any button, since it takes programmingLogic from the dialog in Tag and fills
 * both lists.
 */
using TargetCommands = Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Interaction logic for FusesPage.xaml
    /// </summary>
    public partial class FusesPage : Page
    {
        /// <summary>
        /// Registry section for the two checkbox settings; the value names within it come from
        /// registryAutoRead and registryVerify, which the constructor picks per page type.
        /// </summary>
        private const string RegistryModuleName = "Programming";
        private readonly string registryAutoRead;
        private readonly string registryVerify;
        /// <summary>
        /// Group name handed to ProgrammingLogic to choose which registers to read, write and
        /// verify; registerNameLcPl is the lower-case plural used only in failure messages.
        /// </summary>
        private readonly string registerName;
        private readonly string registerNameLcPl;
        private ProgrammingDialog programmingDialog;
        private ProgrammingLogic programmingLogic;
        /// <summary>
        /// Device family string obtained in Page_Loaded; ShowInDialog and the user page note depend
        /// on it, so it is null until the page has loaded with a dialog.
        /// </summary>
        private string family;

        /// <summary>
        /// Bound to listViewRegisterValues. Each field belongs to the GuiRegister with the same
        /// Address and AddressSpace and covers the bits of its Mask within it.
        /// </summary>
        private readonly ObservableCollection<GuiRegisterValueField> guiRegisterValueFields =
            new ObservableCollection<GuiRegisterValueField>();

        /// <summary>
        /// Bound to listViewRegisters; filled once by PopulateRegistersList.
        /// </summary>
        private readonly ObservableCollection<GuiRegister> guiRegisters = 
            new ObservableCollection<GuiRegister>();

        /// <summary>
        /// True while code itself rewrites fields, so BitChecked_Checked and textBoxValue_LostFocus
        /// ignore the UI events those writes raise instead of merging stale values back.
        /// </summary>
        private bool noUpdate;
        private double largestComboWidth = 0.0;
        /// <summary>
        /// Running count of binding validation errors in the register list, kept by
        /// listViewRegisters_Error; ProgramButton_Click refuses to write while it is above zero.
        /// </summary>
        private int numberOfErrors = 0;

        public enum FusesPageType
        {
            FusePageType,
            LockbitPageType,
            GPNVMPageType
        }

        /// <summary>
        /// Binds both lists first, then sets names, column headers and the comment text for the
        /// chosen page type.
        /// </summary>
        public FusesPage(FusesPageType pageType)
        {
            InitializeComponent();
            listViewRegisterValues.ItemsSource = guiRegisterValueFields;
            listViewRegisters.ItemsSource = guiRegisters;

            switch (pageType)
            {
                case FusesPageType.FusePageType:
                    registerName = "Fuses";
                    registryAutoRead = "AutoReadFuses";
                    registryVerify = "VerifyFuses";
                    RegisterValueColumnName = "Fuse Name";
                    RegisterColumnName = "Fuse Register";
                    registerNameLcPl = "fuses";
                    textBlockComment.Visibility = Visibility.Collapsed;
                    break;
                case FusesPageType.LockbitPageType:
                    registerName = "Lockbits";
                    registryAutoRead = "AutoReadLockbits";
                    registryVerify = "VerifyLockbits";
                    RegisterValueColumnName = "Lock Bit";
                    RegisterColumnName = "Lock Bit Register";
                    registerNameLcPl = "lock bits";
                    textBlockComment.Text = "To clear lockbits, use Erase Chip on the Memories page.";
                    textBlockComment.Visibility = Visibility.Visible;
                    break;
                case FusesPageType.GPNVMPageType:
                    registerName = "GPNVM Bits";
                    registryAutoRead = "AutoReadGPNVMbits";
                    registryVerify = "VerifyGPNVMbits";
                    RegisterValueColumnName = "GPNVM Bit";
                    RegisterColumnName = "Register";
                    registerNameLcPl = "gpnvm bits";
                    textBlockComment.Visibility = Visibility.Collapsed;
                    break;
                // An unknown type only empties registerName; registry names and headers stay null.
                default:
                    registerName = string.Empty;
                    break;
            }
        }

        #region DependencyProperty: RegisterValueColumnName
        
        /// <summary>
        /// Header text for the field column, set by the constructor for the XAML to bind to.
        /// </summary>
        public static DependencyProperty RegisterValueColumnNameProperty = DependencyProperty.Register(
            "RegisterValueColumnName", typeof(string), typeof(Page));

        public string RegisterValueColumnName
        {
            get { return (string)GetValue(RegisterValueColumnNameProperty); }
            set { SetValue(RegisterValueColumnNameProperty, value); }
        }

        #endregion

        #region DepenedencyProperty: RegisterColumnName

        /// <summary>
        /// Header text for the register column, set the same way as RegisterValueColumnName.
        /// </summary>
        public static DependencyProperty RegisterColumnNameProperty = DependencyProperty.Register(
            "RegisterColumnName", typeof(string), typeof(Page));

        public string RegisterColumnName
        {
            get { return (string)GetValue(RegisterColumnNameProperty); }
            set { SetValue(RegisterColumnNameProperty, value); }
        }

        #endregion

        #region Internal event handlers

        /// <summary>
        /// Completion callback for ReadRegisters. When called off the UI thread it re-enters itself
        /// through the synchronous Dispatcher.Invoke. On success each GUI register is matched by
        /// Name in the returned list; a match that has a value becomes fully known and unmodified,
        /// anything else becomes unknown. A failed or mistyped result resets every register to
        /// unknown.
        /// </summary>
        private void ReadDone(IStatus status, object outObject)
        {
            if (Dispatcher.CheckAccess())
            {
                noUpdate = true;

                // Any outObject other than a List<TargetRegister> is handled like a failed read.
                if (status.IsOk() && outObject != null && outObject is List<TargetRegister>)
                {
                    var targetRegisters = outObject as List<TargetRegister>;

                    foreach (var register in guiRegisters)
                    {
                        var targetRegister =
                            targetRegisters.SingleOrDefault(n => n.Name == register.Name);                            
                        if (targetRegister != null && targetRegister.HasValue)
                        {
                            register.Value = targetRegister.Value;
                            register.KnownValue = targetRegister.Value;
                            // Marking every in-use bit known valid with ModifiedMask 0 makes every
                            // field on this register show as Valid after the refresh below.
                            register.KnownValidMask = register.InUseMask;
                            register.ModifiedMask = 0;
                            register.ReadWrite = register.ReadWrite;
                        }
                        else
                        {
                            register.Value = 0x00;
                            register.KnownValue = 0x00;
                            register.KnownValidMask = 0x00;
                            register.ModifiedMask = 0x00;
                            register.ReadWrite = EnumReadWrite.ReadWrite;
                        }
                    }
                }
                else
                {
                    // whoohoo, reset registers to unknowns
                    foreach (var register in guiRegisters)
                    {
                        register.Value = 0x00;
                        register.KnownValue = 0x00;
                        register.KnownValidMask = 0x00;
                        register.ModifiedMask = 0x00;
                        register.ReadWrite = EnumReadWrite.ReadWrite;
                    }
                }

                // Passes true so fields of read-only registers also take the values just read.
                UpdateRegisterValuesFromRegisters(true);
                noUpdate = false;

                // The error is reported after the display is reset, with the dialog as owner.
                if (!status.IsOk())
                    ATServiceProvider.StatusService.ReportStatusInteractive(status, programmingDialog);
            }
            else
            {
                Dispatcher.Invoke(
                    new TargetCommands.DoneMethod(ReadDone), status, outObject);
            }
        }

        /// <summary>
        /// Merges one field's value into its register, found by Address and AddressSpace; fields
        /// still Unknown are skipped. Int fields hold a right-aligned number, so it is shifted up
        /// by the mask's trailing zeros, masked, and the truncated result stored back. Example:
        /// mask 0x70 has 4 trailing zeros; value 0x0B becomes 0xB0 &amp; 0x70 = 0x30 and the field
        /// is reset to 0x03.
        /// </summary>
        private void UpdateRegistersFromRegisterValues(GuiRegisterValueField guiRegisterValueField)
        {
            var guiRegister = guiRegisters.SingleOrDefault(n => n.Address == guiRegisterValueField.Address && n.AddressSpace == guiRegisterValueField.AddressSpace);
            if (guiRegister != null && guiRegisterValueField.RegisterState != RegisterStates.Unknown)
            {
                uint value;
                if (guiRegisterValueField is IntGuiRegisterValueField)
                {
                    var numTrailingZeros = GuiRegisterValueField.TrailingZeros(guiRegisterValueField.Mask);
                    value = guiRegisterValueField.RegisterValue << numTrailingZeros;
                    value &= guiRegisterValueField.Mask;
                    guiRegisterValueField.RegisterValue = value >> numTrailingZeros;
                }
                else
                    value = guiRegisterValueField.RegisterValue;
                // Clears the field's bits in the register and ORs in the new ones, so bits of
                // other fields sharing the register are kept.
                guiRegister.Value = (guiRegister.Value & ~guiRegisterValueField.Mask) | value;
                guiRegister.ReadWrite = guiRegisterValueField.ReadWrite;
                guiRegister.UpdateModifiedMask(guiRegisterValueField.Mask);
            }
        }

        /// <summary>
        /// Runs FuseChecker over the modified fields before programming unless the options page has
        /// warnings switched off; true means go on. doIt is passed by reference and written back to
        /// ShowFuseWarnings, so the checker's choice decides whether later warnings appear.
        /// </summary>
        private bool CheckForScaryValues()
        {
            var doIt = true;
            var page = Tag as ProgrammingDialog;
            // Without a ProgrammingDialog in Tag there are no options, and warnings are shown.
            var options = page?.OptionsPage;

            if (options != null)
                doIt = options.ShowFuseWarnings;

            if (!doIt)
                return true;

            var proceed = FuseChecker.CheckFuses(
                guiRegisterValueFields.Where(v => v.RegisterState == RegisterStates.Modified)
                .GroupBy(v => v.ValueName).Select(g => g.First()),
                ref doIt);

            if (!proceed)
                programmingLogic.Log("Programming fuses aborted\n");

            if (options != null)
                options.ShowFuseWarnings = doIt;

            return proceed;
        }

        /// <summary>
        /// Slices each register back into its fields, the reverse of
        /// UpdateRegistersFromRegisterValues. Fields of read-only registers are left alone unless
        /// updateReadOnlyRegisters is true. noUpdate is held for the whole loop.
        /// </summary>
        private void UpdateRegisterValuesFromRegisters(bool updateReadOnlyRegisters = false)
        {
            noUpdate = true;
            foreach (var guiRegisterValueField in guiRegisterValueFields)
            {
                GuiRegister guiRegister = null;
                try
                {
                    // SingleOrDefault throws when several registers match; the catch treats that
                    // as no register, leaving the field unchanged.
                    guiRegister = guiRegisters.SingleOrDefault(n => n.Address == guiRegisterValueField.Address && n.AddressSpace == guiRegisterValueField.AddressSpace);
                }
                catch (Exception)
                {
                    guiRegister = null;
                }
                if (guiRegister != null)
                {
                    if (updateReadOnlyRegisters || (guiRegister.ReadWrite != EnumReadWrite.Read))
                    {
                        if (guiRegisterValueField is IntGuiRegisterValueField)
                        {
                            var numTrailingZeros = GuiRegisterValueField.TrailingZeros(guiRegisterValueField.Mask);
                            // Int fields get the masked bits shifted down to a plain number.
                            // Example: register 0x35, mask 0x70, gives 0x30 >> 4 = 3.
                            guiRegisterValueField.RegisterValue = (guiRegister.Value & guiRegisterValueField.Mask) >> numTrailingZeros;
                            guiRegisterValueField.KnownValue = (guiRegister.KnownValue & guiRegisterValueField.Mask) >> numTrailingZeros;
                        }
                        else
                        {
                            // Bool and enum fields keep their bits in place.
                            guiRegisterValueField.RegisterValue = guiRegister.Value & guiRegisterValueField.Mask;
                            guiRegisterValueField.KnownValue = guiRegister.KnownValue & guiRegisterValueField.Mask;
                        }

                        // State follows the register's masks over this field's bits: valid,
                        // unknown, or otherwise Modified. Unknown fields are skipped by
                        // UpdateRegistersFromRegisterValues, and Modified ones are what
                        // CheckForScaryValues inspects.
                        if (guiRegister.IsValid(guiRegisterValueField.Mask))
                        {
                            guiRegisterValueField.RegisterState = RegisterStates.Valid;
                            guiRegisterValueField.IsKnownValid = true;
                        }
                        else if (guiRegister.IsUnknown(guiRegisterValueField.Mask))
                        {
                            guiRegisterValueField.RegisterState = RegisterStates.Unknown;
                            guiRegisterValueField.IsKnownValid = false;
                        }
                        else
                        {
                            guiRegisterValueField.RegisterState = RegisterStates.Modified;
                            guiRegisterValueField.IsKnownValid = true;
                        }

                        guiRegisterValueField.ReadWrite = guiRegister.ReadWrite;
                    }
                }
            }
            noUpdate = false;
        }

        /// <summary>
        /// Starts an asynchronous read of the group; the result arrives in ReadDone. Page_Loaded
        /// also calls this with null arguments for auto read.
        /// </summary>
        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            programmingLogic.ReadRegisters(registerName, new TargetCommands.DoneMethod(ReadDone));
        }

        /// <summary>
        /// Programming runs in order: fuse warnings, pending validation errors, mapping each GUI
        /// register to a target register, a synchronous readback to keep bits outside each Mask,
        /// then the asynchronous write that ends in ProgramAndOrVerifyDone.
        /// </summary>
        private void ProgramButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckForScaryValues())
                return;

            var verify = checkBoxVerify.IsChecked.Value;
            var modifiedRegistersForTarget = new List<TargetRegister>();
            // Validation errors are checked only after the fuse warning dialog has been answered.
            if (numberOfErrors > 0)
            {
                IStatus errStatus = new Status((int)ObvaFenError.InvalidParameter, StatusSeverity.Error, "There are some invalid values entered, that must be corrected before programming.");
                ATServiceProvider.StatusService.ReportStatusInteractive(errStatus);
                return;
            }

            var allRegistersForTarget = programmingLogic.GetTargetRegisters(registerName);

            foreach (var register in guiRegisters)
            {
                var targetRegister = allRegistersForTarget.SingleOrDefault(n => n.Address == register.Address && n.AddressSpace == register.AddressSpace);
                // One unmapped GUI register aborts the whole operation before anything is written.
                if (targetRegister == null)
                {
                    IStatus errStatus = new Status((int)ObvaFenError.InvalidParameter, StatusSeverity.Error, string.Format("Failed to map {0} to device.", registerName));
                    ATServiceProvider.StatusService.ReportStatusInteractive(errStatus);
                    return;
                }
                targetRegister.Value = register.Value;
                // Value is copied for every register, but only those not unknown over all 32 bits
                // and not read-only are written.
                if (!register.IsUnknown(0xFFFFFFFF) && (register.ReadWrite != EnumReadWrite.Read))
                    modifiedRegistersForTarget.Add(targetRegister);
            }

            // Fresh device values fill the bits outside each Mask. Example: Mask 0x0F, device
            // 0xA5, GUI 0x03 gives (0xA5 & ~0x0F) | (0x03 & 0x0F) = 0xA3. GPNVM bits skip this
            // merge and are written as the GUI holds them.
            programmingLogic.ReadRegisterNoAsync(registerName, null);
            var readRegisters = programmingLogic.GetReadRegisters();
            if (!registerName.Equals("GPNVM Bits"))
            {
                foreach (var targetRegister in allRegistersForTarget)
                {
                    // Single throws if the readback lacks a register or holds it twice.
                    var newRegister = readRegisters.Single(n => n.Address == targetRegister.Address && n.AddressSpace == targetRegister.AddressSpace);
                    var oldMask = targetRegister.Mask;
                    var oldValue = newRegister.Value & ~oldMask;
                    var oldNewValue = targetRegister.Value & oldMask;
                    var newValue = oldValue | oldNewValue;
                    // modifiedRegistersForTarget holds the same objects as allRegistersForTarget,
                    // so the merged values are the ones written.
                    targetRegister.Value = newValue;
                }
            }

            IStatus writeStatus;
            // The out status covers starting the write; the outcome arrives later in
            // ProgramAndOrVerifyDone.
            programmingLogic.WriteRegisters(registerName, modifiedRegistersForTarget, verify, out writeStatus, new TargetCommands.DoneMethod(ProgramAndOrVerifyDone));

            // If the write could not start, every in-use bit is marked modified and not known
            // valid, so the fields show Modified until the next read.
            if (!writeStatus.IsOk())
            {
                foreach (var register in guiRegisters)
                {
                    register.KnownValidMask = 0x00;
                    register.ModifiedMask = register.InUseMask;
                }
                UpdateRegisterValuesFromRegisters();
                writeStatus.UserMessage = string.Format("Writing {0} failed.", registerNameLcPl);
                ATServiceProvider.StatusService.ReportStatusInteractive(writeStatus);
            }
        }

        /// <summary>
        /// Completion callback for both write and verify, marshalled to the UI thread like
        /// ReadDone. On success, registers named in outObject become fully known with their written
        /// value, and the rest become unknown. On a mismatch, KnownValue is Value with the
        /// mismatched bits flipped and those bits are flagged modified; example: Value 0xF0,
        /// mismatch 0x10 gives KnownValue 0xE0, ModifiedMask 0x10. Any other failure marks all
        /// in-use bits modified.
        /// </summary>
        public void ProgramAndOrVerifyDone(IStatus status, object outObject)
        {
            if (Dispatcher.CheckAccess())
            {
                if (status.IsOk())
                {
                    var completedRegisters = outObject as IList<TargetRegister>;

                    foreach (var register in guiRegisters)
                    {
                        if (completedRegisters.Any(x => x.Name == register.Name))
                        {
                            var completedRegister = completedRegisters.Single(x => x.Name == register.Name);
                            register.KnownValue = completedRegister.Value;
                            register.KnownValidMask = register.InUseMask;
                            register.ModifiedMask = 0;
                        }
                        else
                        {
                            register.KnownValue = 0x00;
                            register.KnownValidMask = 0;
                            register.ModifiedMask = 0;
                        }
                    }
                }
                else if (status.Exception is RegistersMismatchException)
                {
                    var exception = status.Exception as RegistersMismatchException;

                    foreach (var register in guiRegisters)
                    {
                        register.KnownValue = register.Value ^ exception.GetMismatchMask(register.Name);
                        register.KnownValidMask = register.InUseMask;
                        register.ModifiedMask = exception.GetMismatchMask(register.Name);
                    }
                }
                else // else read may have failed, so reset registers
                {
                    foreach (var register in guiRegisters)
                    {
                        register.KnownValidMask = 0x00;
                        register.ModifiedMask = register.InUseMask;
                    }
                }

                // Default argument: fields of read-only registers keep their current display.
                UpdateRegisterValuesFromRegisters();

                if (!status.IsOk())
                    ATServiceProvider.StatusService.ReportStatusInteractive(status, programmingDialog);
            }
            else
            {
                Dispatcher.Invoke(
                    new TargetCommands.DoneMethod(ProgramAndOrVerifyDone), status, outObject);
            }
        }

        /// <summary>
        /// Verification maps registers with Single, which throws if one is missing, and includes
        /// read-only registers, unlike programming. No readback is done; bits outside each Mask are
        /// set to 1 instead before the asynchronous verify.
        /// </summary>
        private void VerifyButton_Click(object sender, RoutedEventArgs e)
        {
            var modifiedRegistersForTarget = new List<TargetRegister>();
            var allRegistersForTarget = programmingLogic.GetTargetRegisters(registerName);

            foreach (var register in guiRegisters)
            {
                var targetRegister = allRegistersForTarget.Single(n => n.Address == register.Address && n.AddressSpace == register.AddressSpace);
                targetRegister.Value = register.Value;
                if (!register.IsUnknown(0xFFFFFFFF))
                    modifiedRegistersForTarget.Add(targetRegister);
            }

            foreach (var targetRegister in modifiedRegistersForTarget)
            {
                // Example: Mask 0x3F and value 0x12 give 0x12 | 0xFFFFFFC0 = 0xFFFFFFD2.
                targetRegister.Value |= ~targetRegister.Mask;
            }

            IStatus verifyStatus;
            programmingLogic.VerifyRegisters(registerName, modifiedRegistersForTarget, out verifyStatus,
                                             new TargetCommands.DoneMethod(ProgramAndOrVerifyDone));

            // The out status covers starting the verify; its outcome arrives in
            // ProgramAndOrVerifyDone.
            if (!verifyStatus.IsOk())
            {
                verifyStatus.UserMessage = string.Format("Verifying {0} failed.", registerNameLcPl);
                ATServiceProvider.StatusService.ReportStatusInteractive(verifyStatus);
            }
        }

        /// <summary>
        /// Restores both checkboxes from the registry, defaulting to checked. Everything else needs
        /// a ProgrammingDialog in Tag; without it the lists stay empty and programmingLogic stays
        /// null. noUpdate is held across populating, the optional auto read and the note text.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            checkBoxAutoRead.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, 
                registryAutoRead, true);
            checkBoxVerify.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, 
                registryVerify, true);
            programmingDialog = Tag as ProgrammingDialog;

            // populate lists (if programming dialog is not null)
            if (programmingDialog != null)
            {
                programmingLogic = programmingDialog.GetProgrammingLogic();
                family = programmingLogic.GetDeviceFamily();
                noUpdate = true;
                PopulateRegisterValuesList();
                PopulateRegistersList();
                if (checkBoxAutoRead.IsChecked == true)
                    ReadButton_Click(null, null);

                // On the fuses page of a 32-bit AVR device, any register whose name contains
                // "userpage" in any case replaces the collapsed comment with the user page note.
                if (registerName != null && registerName.Equals("Fuses") && DeviceFamily.Is32BitAVRDeviceFamily(family))
                {
                    if (programmingLogic.GetRegistersForGui("Fuses").Any(reg => reg.RegisterName.ToLower().Contains("userpage")))
                    {
                        textBlockComment.Text = "To clear user page fuses, use Erase User Page on the Memories page.";
                        textBlockComment.Visibility = Visibility.Visible;
                    }
                }
                noUpdate = false;
            }
        }

        /// <summary>
        /// Saves both checkboxes; an indeterminate state is stored as true.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            RegistrySettings.SetRegistrySetting(RegistryModuleName, registryAutoRead, checkBoxAutoRead.IsChecked ?? true);
            RegistrySettings.SetRegistrySetting(RegistryModuleName, registryVerify, checkBoxVerify.IsChecked ?? true);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Filled only once, so later Loaded events keep the existing fields and their state.
        /// </summary>
        private void PopulateRegisterValuesList()
        {
            if (programmingDialog != null)
            {
                if (guiRegisterValueFields.Count > 0)
                    return;

                guiRegisterValueFields.Clear();

                foreach (var guiRegisterValueField in programmingLogic.GetRegistersForGui(registerName).Where(ShowInDialog))
                    guiRegisterValueFields.Add(guiRegisterValueField);
            }
        }
        /// <summary>
        /// Pass a valuefield to see if it should be displayed in the Fuses Dialog
        /// </summary>
        /// <returns>false if hidden register, else true</returns>
        private bool ShowInDialog(GuiRegisterValueField valuefield)
        {
            // The SECURITY_BIT fuse view is hidden for 32-bit ARM devices
            if(valuefield.ValueName == "SECURITY_BIT" && DeviceFamily.Is32BitARMDeviceFamily(family))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One GuiRegister per target register. KnownValue starts at 0xFFFFFFFF but KnownValidMask
        /// at 0, so every bit starts unknown; InUseMask comes from the register's Mask and an empty
        /// Text becomes a null Description.
        /// </summary>
        private void PopulateRegistersList()
        {
            if (programmingDialog != null)
            {
                if(guiRegisters.Count > 0)
                    return;

                guiRegisters.Clear();

                foreach (var register in programmingLogic.GetTargetRegisters(registerName).Select(register => new GuiRegister
                {
                    Name = register.Name, 
                    Address = register.Address,
                    AddressSpace = register.AddressSpace,
                    Size = register.Size,
                    KnownValue = 0xFFFFFFFF,
                    KnownValidMask = 0x00000000,
                    InUseMask = register.Mask,
                    ModifiedMask = 0x00000000,
                    Description = (register.Text == string.Empty) ? null : register.Text, 
                    ReadWrite = register.ReadWrite
                }))
                    guiRegisters.Add(register);
            }
        }

        #region helper functions for setting maximum width of setting dropdowns

        /// <summary>
        /// Writes the selected setting's value into the field and merges it into its register. The
        /// caption is then measured in a throwaway ComboBox; if it is wider than the current box,
        /// the value column is widened to 400.
        /// </summary>
        private void ComboSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != null && sender is ComboBox)
            {
                var comboBox = sender as ComboBox;
                var item = comboBox.SelectedItem as RegisterValueFieldSetting;
                var guiRegisterValueField = comboBox.DataContext as GuiRegisterValueField;
                if (item != null && guiRegisterValueField != null)
                    guiRegisterValueField.RegisterValue = item.Value;
                UpdateRegistersFromRegisterValues(guiRegisterValueField);
                if (item == null)
                    return;

                ComboBox comboBoxTest = new ComboBox();
                ComboBoxItem listItem = new ComboBoxItem();
                listItem.Content = item.Caption;
                comboBoxTest.Items.Add(listItem);
                comboBoxTest.SelectedItem = listItem;
                // Measuring against infinite space gives the caption's natural width.
                comboBoxTest.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                if (comboBoxTest.DesiredSize.Width > comboBox.ActualWidth)
                {
                    ValueColoumn.Width = 400;
                }
                comboBox.MinWidth = 0;
            }
        }

        /// <summary>
        /// Gets all visual children of FrameworkElement in a recursive manner.
        /// </summary>
        /// <typeparam name="T">
        /// The UI element type.
        /// </typeparam>
        /// <param name="depObj">
        /// The FrameworkElement that contains the child elements.
        /// </param>
        /// <returns>
        /// List of children elements of the specified type.
        /// </returns>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Walks the visual tree depth first, yielding each matching child before its
            // descendants. Evaluation is lazy, so the tree is read as the caller enumerates.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// On any combo resize, sizes the value column from the widest combo in the field list: 100
        /// when it is under 88, else its width plus 20. Example: widest 150 gives 170; widest 60
        /// gives 100.
        /// </summary>
        private void ComboSettings_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender != null && sender is ComboBox)
            {
                largestComboWidth = 0;
                // The Where filter compares against largestComboWidth as it changes, so each
                // yielded combo is wider than all before it and the loop ends on the maximum.
                foreach (ComboBox cb in FindVisualChildren<ComboBox>(listViewRegisterValues).Where(cb => cb.ActualWidth > largestComboWidth))
                {
                    largestComboWidth = cb.ActualWidth;
                }
                ValueColoumn.Width = (largestComboWidth < 88) ? 100 : (largestComboWidth + 20);

            }
        }

        #endregion
        #endregion
        #region GUI value updating

        /// <summary>
        /// Turns the checkbox state into the field's bit pattern and merges it into the register.
        /// With EnabledHigh, checked sets the Mask bits; otherwise checked clears them. Example:
        /// active-low mask 0x08 gives 0x00 when checked and 0x08 when unchecked.
        /// </summary>
        private void BitChecked_Checked(object sender, RoutedEventArgs e)
        {
            if (noUpdate)
                return;

            if (sender is CheckBox && (sender as CheckBox).DataContext is BoolGuiRegisterValueField)
            {
                noUpdate = true;
                var value = (CheckBox)sender;
                var guiRegisterValueField = (BoolGuiRegisterValueField)value.DataContext;
                guiRegisterValueField.RegisterValue = ((value.IsChecked.HasValue && value.IsChecked.Value) ?
                    (guiRegisterValueField.EnabledHigh ? guiRegisterValueField.Mask : 0x00) :
                    (guiRegisterValueField.EnabledHigh ? 0x00 : guiRegisterValueField.Mask));
                UpdateRegistersFromRegisterValues(guiRegisterValueField);
            }
            // Cleared even when the sender was not a bool field.
            noUpdate = false;
        }

        /// <summary>
        /// Merges the edited field into its register when its text box loses focus, unless code is
        /// rewriting fields.
        /// </summary>
        private void textBoxValue_LostFocus(object sender, RoutedEventArgs e)
        {
            if (noUpdate)
                return;

            if (sender is TextBox)
                UpdateRegistersFromRegisterValues((sender as TextBox).DataContext as GuiRegisterValueField);
        }

        /// <summary>
        /// Strips an optional lower-case "0x" prefix and parses hex; only a successful parse marks
        /// all in-use bits modified and refreshes the fields. "0X" is not stripped, so such input
        /// fails to parse and changes nothing.
        /// </summary>
        private void textBoxRegisterValue_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).DataContext is GuiRegister)
            {
                var textbox = (sender as TextBox);
                var guiRegister = (GuiRegister)textbox.DataContext;
                
                var inputValue = textbox.Text.Trim();
                if (inputValue.StartsWith("0x"))
                    inputValue = inputValue.Remove(0, 2);

                uint value;
                if (uint.TryParse(inputValue, NumberStyles.HexNumber, null, out value))
                {
                    guiRegister.UpdateModifiedMask(guiRegister.InUseMask);
                    UpdateRegisterValuesFromRegisters();
                }
            }
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var toShow = new StringBuilder();
            foreach (GuiRegisterValueField valueField in listViewRegisterValues.Items)
            {
                if (valueField is BoolGuiRegisterValueField)
                {
                    // Enabled when the bit's state equals EnabledHigh. Example: active-low mask
                    // 0x08 with value 0 gives false == false, so "[X]".
                    var isEnabled = ((valueField.RegisterValue & valueField.Mask) != 0x00) == (valueField as BoolGuiRegisterValueField).EnabledHigh;
                    toShow.AppendFormat("{0} = {1}{2}", valueField.ValueName, isEnabled ? "[X]" : "[ ]", Environment.NewLine);
                }
                else if (valueField is EnumGuiRegisterValueField)
                {
                    var enumField = valueField as EnumGuiRegisterValueField;
                    string settingString;
                    try
                    {
                        var setting = enumField.Settings.Single(n => n.Value == valueField.RegisterValue);
                        settingString = setting.Caption;
                    }
                    catch (Exception)
                    {
                        settingString = "<none selected>";
                    }

                    toShow.AppendFormat("{0} = {1}{2}", valueField.ValueName, settingString, Environment.NewLine);
                }
                else if (valueField is IntGuiRegisterValueField)
                {
                    toShow.AppendFormat("{0} = 0x{1:X2}{2}", valueField.ValueName, valueField.RegisterValue, Environment.NewLine);
                }
            }
            
            toShow.AppendLine();
            
            foreach (var register in guiRegisters)
            {
                string status;
                // Valid is tested before modified, so a register passing both tests is reported
                // valid.
                if (register.IsValid(0xFFFFFFFF))
                    status = "(valid)";
                else if (register.IsModified(0xFFFFFFFF))
                    status = "(modified)";
                else
                    status = "(unknown)";

                toShow.AppendFormat("{0} = 0x{1:X2} {2}{3}", register.Name, register.Value, 
                    status, Environment.NewLine);
            }

            Clipboard.SetText(toShow.ToString());
            MessageBox.Show("Information copied to clipboard");
        }

        /// <summary>
        /// Added increments the count and any other action decrements it; ProgramButton_Click reads
        /// the total.
        /// </summary>
        private void listViewRegisters_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                numberOfErrors++;
            else
                numberOfErrors--;
        }
    }
}
