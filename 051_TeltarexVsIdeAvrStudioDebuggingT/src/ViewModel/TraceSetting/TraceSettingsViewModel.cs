/*
 * Backs the trace-buffer setup panel, which offers code the user pastes into firmware to reserve a
 * trace buffer of a chosen size. The base class picks an MTB or nano trace variant from the
 * device. It lists power-of-two buffer sizes below the RAM size and formats the chosen size into a
 * C source snippet and, for MTB, a linker-script section. Init must run after construction,
 * because the size list and the copy commands do not exist until then. Changing the selected size
 * re-raises the snippet properties so the bound text updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ObvaFen.UI.Wizard;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceSetting
{
    internal class MtbTraceSettingsViewModel : TraceSettingsViewModel
    {
        /// <summary>
        /// Every {0} becomes the selected buffer size, and doubled braces are escapes that
        /// string.Format turns into single braces in the C output. The buffer is aligned to its own
        /// size.
        /// </summary>
        private const string CodeFormat =
@"#define IS_MTB_ENABLED \
        REG_MTB_MASTER & MTB_MASTER_EN
#define DISABLE_MTB \
        REG_MTB_MASTER = REG_MTB_MASTER & ~MTB_MASTER_EN
#define ENABLE_MTB \
        REG_MTB_MASTER = REG_MTB_MASTER | MTB_MASTER_EN

__attribute__((aligned({0})))
volatile char __tracebuffer__[{0}];
volatile int __tracebuffersize__ = sizeof(__tracebuffer__);
void InitTraceBuffer()
{{
    int index = 0;
    uint32_t mtbEnabled = IS_MTB_ENABLED;
    DISABLE_MTB;
    for(index =0; index<{0}; index++)
    {{
        __tracebuffer__[index];
        __tracebuffersize__;
    }}
    if(mtbEnabled)
        ENABLE_MTB;
}}";

        /// <summary>
        /// Reserves a no-load section of the selected size in RAM, aligned to that size, with start
        /// and end symbols around it.
        /// </summary>
        private const string LinkerScriptFormat =
@"/* mtb section */
.mtb (NOLOAD) :
{{
    . = ALIGN({0});
    _smtb = .;
    . = . + {0};
    _emtb = .;
}} > ram";

        public MtbTraceSettingsViewModel(IDevicePropertyReader devicePropertyReader)
            :base(devicePropertyReader)
        {
        }

        protected override bool IsLinkerScriptBasedSettingsSupported()
        {
            return true; // We always assume it is ram
        }

        protected override bool IsSourceCodeBasedSettingsSupported()
        {
            return true;
        }

        protected override string GetLinkerScriptFormat()
        {
            return LinkerScriptFormat;
        }

        protected override string GetCodeFormat()
        {
            return CodeFormat;
        }
    }

    internal class NanoTraceSettingsViewModel : TraceSettingsViewModel
    {
        /// <summary>
        /// Uses the same placeholder and brace escapes as the MTB code, but with a fixed 4-byte
        /// alignment chosen per compiler and no MTB enable handling.
        /// </summary>
        private const string CodeFormat =
@"#if (defined __GNUC__)
    __attribute__((aligned(4)))
#elif (defined __ICCAVR32__)
    #pragma data_alignment=4
#endif
volatile char __tracebuffer__[{0}];

volatile int __tracebuffersize__ = sizeof(__tracebuffer__);

void InitTraceBuffer()
{{
    int index = 0;
    for(index =0; index<{0}; index++)
    {{
        __tracebuffer__[index];
        __tracebuffersize__;
    }}
}}";

        public NanoTraceSettingsViewModel(IDevicePropertyReader devicePropertyReader)
            : base(devicePropertyReader)
        {
        }

        protected override bool IsLinkerScriptBasedSettingsSupported()
        {
            return false; // Not Recommended
        }

        protected override bool IsSourceCodeBasedSettingsSupported()
        {
            return true;
        }

        /// <summary>
        /// Empty because this variant reports no linker-script support, so the script text is never
        /// formatted from it.
        /// </summary>
        protected override string GetLinkerScriptFormat()
        {
            return string.Empty;
        }

        protected override string GetCodeFormat()
        {
            return CodeFormat;
        } 
    }

    public abstract class TraceSettingsViewModel : INotifyPropertyChanged
    {
        private readonly IDevicePropertyReader _devicePropertyReader;
        /// <summary>
        /// Zero until Init selects a size, and it stays zero if no valid size exists.
        /// </summary>
        private ulong _selectedBufferSize;

        #region Private Methods

        /// <summary>
        /// Each subclass states which configuration options it offers and supplies the matching
        /// format strings, which need a {0} placeholder for the size.
        /// </summary>
        protected abstract bool IsLinkerScriptBasedSettingsSupported();

        protected abstract bool IsSourceCodeBasedSettingsSupported();

        protected abstract string GetLinkerScriptFormat();

        protected abstract string GetCodeFormat();
        #endregion

        #region Public properties
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public List<ulong> TraceBufferValidSizes { get; private set; }
        #endregion

        #region Public Methods

        public ulong SelectedBufferSize
        {
            get
            {
                return _selectedBufferSize;
            }

            set
            {
                // Each dependent text is re-announced only when its option is supported, since the
                // other property would only return an empty string.
                _selectedBufferSize = value;
                RaisePropertyChanged("SelectedBufferSize");

                if (IsSourceCodeBasedSettingsAvailable)
                {
                    RaisePropertyChanged("TraceEnableCode");
                }

                if (IsLinkerScriptBasedSettingsAvailable)
                {
                    RaisePropertyChanged("TraceEnableScript");
                }
            }
        }

        public string TraceEnableCode
        {
            get
            {
                return GetTraceEnableCodeSnippet();
            }
        }

        public string TraceEnableScript
        {
            get
            {
                return GetTraceEnableLinkerScriptSection();
            }
        }

        public bool IsSourceCodeBasedSettingsAvailable
        {
            get
            {
                return IsSourceCodeBasedSettingsSupported();
            }
        }

        public bool IsLinkerScriptBasedSettingsAvailable
        {
            get
            {
                return IsLinkerScriptBasedSettingsSupported();
            }
        }

        public bool MultipleConfigOptionSupported
        {
            get
            {
                return IsSourceCodeBasedSettingsAvailable && IsLinkerScriptBasedSettingsAvailable;
            }
        }

        /// <summary>
        /// Headers number the options only when both are offered. A single option gets a plain
        /// title, and an unsupported one gets an empty header.
        /// </summary>
        public string SourceCodeOptionHeader
        {
            get
            {
                if (MultipleConfigOptionSupported)
                {
                    return "Option 1 (Source Code)";
                }
                
                if (IsSourceCodeBasedSettingsAvailable)
                {
                    return "Trace Config Code";
                }

                return string.Empty;
            }
        }

        public string LinkerScriptOptionHeader
        {
            get
            {
                if (MultipleConfigOptionSupported)
                {
                    return "Option 2 (Linker Script)";
                }

                if (IsLinkerScriptBasedSettingsAvailable)
                {
                    return "Trace Config Script";
                }

                return string.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CopyCodeToClipBoard { get; private set; }

        public ICommand CopyLinkerScriptToClipBoard { get; private set; }

        #endregion

        #region Constructor
        protected TraceSettingsViewModel(IDevicePropertyReader devicePropertyReader)
        {
            _devicePropertyReader = devicePropertyReader;
        }
        #endregion

        #region Factory Method
        /// <summary>
        /// MTB is checked before nano trace, so a device reporting both gets the MTB variant, and
        /// null means neither is supported.
        /// </summary>
        public static TraceSettingsViewModel? Create(IDevicePropertyReader devicePropertyReader)
        {
            if (devicePropertyReader.IsMtbSupported())
            {
                return new MtbTraceSettingsViewModel(devicePropertyReader);
            }

            if (devicePropertyReader.IsNanoTraceSupported())
            {
                return new NanoTraceSettingsViewModel(devicePropertyReader);
            }

            return null;
        }

        #endregion

        #region Computation and Init
        public void Init()
        {
            ComputeBufferList();
        }

        private void ComputeBufferList()
        {
            TraceBufferValidSizes = GetAllValidBufferSizes();

            if (TraceBufferValidSizes.Any())
            {
                // Prefers 1024 bytes when it is offered and otherwise takes the smallest size.
                // With an empty list no size is set, and the snippets format with zero.
                SelectedBufferSize = TraceBufferValidSizes.Contains(1024) ? 1024 : TraceBufferValidSizes[0];
            }

            // The commands read the snippet text when they run, so they follow later size changes.
            CopyCodeToClipBoard = new RelayCommand(() =>
                {
                    Clipboard.SetText(TraceEnableCode);
                });

            CopyLinkerScriptToClipBoard = new RelayCommand(() =>
                {
                    Clipboard.SetText(TraceEnableScript);
                });
        }

        private List<ulong> GetAllValidBufferSizes()
        {
            ulong ramSize = _devicePropertyReader.GetRAMSize();

            List<ulong> bufferSizeList = new List<ulong>();
            // The first size is 128, then 2 to the power 8, 9 and so on, keeping only sizes
            // strictly below RAM. For 2048 bytes of RAM the list is 128, 256, 512, 1024, and the
            // loop stops once size reaches 2048. RAM of 128 bytes or less gives an empty list.
            int shiftCount = 8;
            ulong size = 128;

            while (ramSize > size)
            {
                bufferSizeList.Add(size);
                size = (ulong)Math.Pow(2.0, shiftCount++);
            }

            return bufferSizeList;
        }

        private string GetTraceEnableCodeSnippet()
        {
            if (IsSourceCodeBasedSettingsSupported())
            {
                // Formatting runs on every read of the property, using the current selected size.
                return string.Format(GetCodeFormat(), SelectedBufferSize);
            }

            return string.Empty;
        }

        private string GetTraceEnableLinkerScriptSection()
        {
            if (IsLinkerScriptBasedSettingsSupported())
            {
                return string.Format(GetLinkerScriptFormat(), SelectedBufferSize);
            }

            return string.Empty;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
