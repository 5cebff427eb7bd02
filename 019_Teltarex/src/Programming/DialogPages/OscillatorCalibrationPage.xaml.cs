/*
 * Connects the oscillator calibration view to the device programming logic through the view
 * model's read and write events. Page_Loaded copies the ProgrammingLogic and the frequency list
 * from the ProgrammingDialog held in Tag, so both handlers need the page to have loaded first. A
 * read keeps the full calibration value in OsccalValue and shows only its low byte. A write maps
 * the selected memory to an address space, checks the typed address against it and writes the kept
 * value there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Teltarex.Programming.DialogPages.ViewModel;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;

namespace Teltarex.Programming.DialogPages
{
    /// <summary>
    /// Page for reading the oscillator calibration value and writing it to memory.
    /// </summary>
    public partial class OscillatorCalibrationPage : Page
    {
        private readonly OscillatorCalibrationViewModel _oscCalibrationViewModel = new OscillatorCalibrationViewModel();

        public OscillatorCalibrationPage()
        {
            InitializeComponent();
            DataContext = _oscCalibrationViewModel;
            _oscCalibrationViewModel.ReadButtonClicked += _oscCalibrationViewModel_ReadButtonClicked;
            _oscCalibrationViewModel.WriteButtonClicked += _oscCalibrationViewModel_WriteButtonClicked;
        }

        /// <summary>
        /// Full value from the last read. It stays 0 until a read has run, and it is what the write
        /// handler sends, not the text shown in the view.
        /// </summary>
        private ushort OsccalValue { get; set; }

        private void _oscCalibrationViewModel_ReadButtonClicked(object sender, EventArgs e)
        {
            if (_oscCalibrationViewModel.SelectedItem == null)
            {
                return;
            }

            int frequency = _oscCalibrationViewModel.SelectedItem.Content;
            ushort osccal;
            _oscCalibrationViewModel.ProgrammingLogic.ReadOscCal((ushort)frequency, out osccal);
            OsccalValue = osccal;
            StringBuilder builder = new StringBuilder();
            // Only the low byte is shown, as two upper-case hex digits: a read of 0x01A7 shows
            // "0xA7".
            builder.AppendFormat("0x{0:X2}", osccal & 0xFF);
            _oscCalibrationViewModel.OsccalValue = builder.ToString();
            Log("OK");
        }

        /// <summary>
        /// Messages are dropped when Tag does not hold a ProgrammingDialog.
        /// </summary>
        private void Log(string message)
        {
            ProgrammingDialog dialog = Tag as ProgrammingDialog;
            if (dialog != null)
            {
                dialog.AddLogText(message);
            }
        }

        private void _oscCalibrationViewModel_WriteButtonClicked(object sender, EventArgs e)
        {
            ProgrammingDialog dialog = Tag as ProgrammingDialog;
            if (dialog != null)
            {
                dialog.ClearLog();
            }

            IAddressSpace addressSpace = GetSelectedAddressSpace();
            _oscCalibrationViewModel.Address = _oscCalibrationViewModel.Address.Trim();
            if (IsValidAddress(addressSpace))
            {
                IStatus status;
                // A "0x" anywhere in the text selects base 16, where Convert also accepts the
                // prefix, so "0x1F" gives 31; otherwise "31" gives 31 in base 10. IsValidAddress
                // has just parsed this same trimmed text.
                uint address = Convert.ToUInt32(_oscCalibrationViewModel.Address, _oscCalibrationViewModel.Address.Contains("0x") ? 16 : 10);
                _oscCalibrationViewModel.ProgrammingLogic.WriteOsccalValue(addressSpace.Name, address, OsccalValue, out status);
                return;
            }

            if (dialog != null)
            {
                dialog.AddLogText("Please specify valid address");
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ProgrammingDialog dialog = Tag as ProgrammingDialog;
            if (dialog != null)
            {
                ProgrammingLogic programmingLogic = dialog.GetProgrammingLogic();
                _oscCalibrationViewModel.ProgrammingLogic = programmingLogic;
                _oscCalibrationViewModel.FrequenciesAvailable = dialog.OscCalFrequencies;
            }
        }

        private bool IsValidAddress(IAddressSpace addressSpace)
        {
            if (string.IsNullOrEmpty(_oscCalibrationViewModel.Address) || addressSpace == null)
            {
                return false;
            }

            try
            {
                // Text that fails to parse, such as "0X10" read as base 10, or that exceeds the
                // uint range throws and ends in the catch, giving false.
                ulong address = Convert.ToUInt32(_oscCalibrationViewModel.Address, _oscCalibrationViewModel.Address.Contains("0x") ? 16 : 10);
                // Both ends are inclusive: with Start 0x800 and Size 0x100, addresses 0x800
                // through 0x900 pass.
                if (address >= addressSpace.Start && address <= addressSpace.Start + addressSpace.Size)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        private IAddressSpace GetSelectedAddressSpace()
        {
            IList<IAddressSpace> addressSpaces = _oscCalibrationViewModel.ProgrammingLogic.Device.AddressSpaces;
            string memory = _oscCalibrationViewModel.SelectedMemory.ToString().ToLower();
            string addressSpaceName = Teltarex.AVRStudio.Internal.Device.AddressSpaceMapper.GetValidAddressSpaceType(memory);
            // Yields null when no address space of the device has the mapped name, and
            // IsValidAddress then rejects the write.
            return addressSpaces.FirstOrDefault(addressSpace => addressSpaceName.Equals(addressSpace.Name));
        }
    }
}
