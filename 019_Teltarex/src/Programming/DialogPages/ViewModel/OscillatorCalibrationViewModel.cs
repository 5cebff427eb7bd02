/*
 * Holds the state of the oscillator calibration view and turns its two commands into
 * ReadButtonClicked and WriteButtonClicked events, leaving the device work to the subscriber.
 * FrequenciesAvailable, Address and OsccalValue raise PropertyChanged when set. SelectedItem,
 * SelectedMemory and ProgrammingLogic are plain properties with no notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Teltarex.Programming.DialogPages.ViewModelUtils;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;

namespace Teltarex.Programming.DialogPages.ViewModel
{
    /// <summary>
    /// View model of the oscillator calibration page.
    /// </summary>
    public class OscillatorCalibrationViewModel : ViewModelBase<OscillatorCalibrationViewModel>
    {
        private ObservableCollection<IValue> _frequenciesAvailable;
        private string _address;
        private string _oscCalValue;

        public event EventHandler ReadButtonClicked;

        public event EventHandler WriteButtonClicked;

        public OscillatorCalibrationViewModel()
        {
            // Read needs a selected frequency. Write needs both a shown calibration value and an
            // address, so it stays unavailable until OsccalValue is filled, which the page does
            // after a read.
            ReadCommand = new RelayCommand(ReadClickedCallBack, () => SelectedItem != null);
            WriteCommand = new RelayCommand(WriteClickedCallBack, () => !string.IsNullOrEmpty(OsccalValue) && !string.IsNullOrEmpty(Address));
        }

        public ObservableCollection<IValue> FrequenciesAvailable
        {
            get
            {
                return _frequenciesAvailable;
            }

            set
            {
                _frequenciesAvailable = value;
                OnPropertyChanged("FrequenciesAvailable");
            }
        }

        public IValue SelectedItem { get; set; }

        public string Address
        {
            get
            {
                return _address;
            }

            set
            {
                // Stored trimmed, so " 0x10 " becomes "0x10". Assigning null throws because Trim
                // runs first.
                _address = value.Trim();
                OnPropertyChanged("Address");
            }
        }

        public string OsccalValue
        {
            get
            {
                return _oscCalValue;
            }

            set
            {
                _oscCalValue = value;
                OnPropertyChanged("OsccalValue");
            }
        }

        public MemoryTypes SelectedMemory { get; set; }

        public ICommand ReadCommand { get; set; }

        public ICommand WriteCommand { get; set; }

        public ProgrammingLogic ProgrammingLogic { get; set; }

        private void ReadClickedCallBack()
        {
            // Raised with empty arguments; nothing happens when no handler is attached.
            if (ReadButtonClicked != null)
            {
                ReadButtonClicked(this, new EventArgs());
            }
        }

        private void WriteClickedCallBack()
        {
            if (WriteButtonClicked != null)
            {
                WriteButtonClicked(this, new EventArgs());
            }
        }
    }
}
