/*
 * View model for a UC3 data breakpoint that can also match the data at the location against a
 * 32-bit value, with chosen bytes ignored. Four MaskByte flags each set or clear one bit of
 * CompareDataMask and refresh MatchValue, a display of the value with ignored bytes marked.
 * Changing AccessSize clears all four flags and then, for byte and half-word accesses, masks the
 * bytes beyond the access. Initialize writes the access size to its field directly so that this
 * reset does not wipe a loaded mask, and BreakpointConfig packs the size, value and mask back into
 * a config tagged Uc3.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    class UC3SetupControlViewModel : SetupControlViewModel
    {
        internal const string ValueCannotBeEmpty = "Value cannot be empty";
        internal const string ValueMustBeNumeric = "Value must be numeric";
        public string AccessSizeTip { get { return "Program breaks based on the specific access size at the specified location"; } }
        public string DataMatchTip { get { return "Compare the data at specified location with a 32 bit value."; } }
        public string DataMatchValueTip { get { return "32 bit value to compare with data at Location address. Press F1 for more information"; } }
        public string MaskValueTip { get { return "Select appropriate check box to mask specific byte in Value field. Number of check box displayed is decided based on Access Size."; } }
        public string MatchValueTip { get { return "Masked value based on Access Size, Value and Mask (Byte) field. Masked byte is represented as 'XX', which means that byte is insignificant in data comparison."; } }

        private DataBreakpointAccessSize _accessSize;
        public DataBreakpointAccessSize AccessSize
        {
            get { return _accessSize; }
            set
            {
                if (value == _accessSize) return;
                _accessSize = value;
                OnPropertyChanged("AccessSize");
                // Any change of access size discards the user's byte mask choices and rebuilds
                // them from scratch.
                InitializeDataMaskForAccessSize();
            }
        }

        public IEnumerable<KeyValuePair<string, string>> AccessSizes
        {
            get { return HelperUtils.GetAllValuesAndDescriptions<DataBreakpointAccessSize>(); }
        }

        private bool _maskByte0;
        public bool MaskByte0
        {
            get { return _maskByte0; }
            set
            {
                if (value == _maskByte0) return;
                _maskByte0 = value;
                OnPropertyChanged("MaskByte0");
                // Keeps byte 0's bit in CompareDataMask in step with this flag before the display
                // is rebuilt.
                UpdateCompareDataMask(MaskByte0, MaskBytes.Byte0);
                UpdateMatchValue();
            }
        }

        private bool _maskByte1;
        public bool MaskByte1
        {
            get { return _maskByte1; }
            set
            {
                if (value == _maskByte1) return;
                _maskByte1 = value;
                OnPropertyChanged("MaskByte1");
                UpdateCompareDataMask(MaskByte1, MaskBytes.Byte1);
                UpdateMatchValue();
            }
        }

        private bool _maskByte2;
        public bool MaskByte2
        {
            get { return _maskByte2; }
            set
            {
                if (value == _maskByte2) return;
                _maskByte2 = value;
                OnPropertyChanged("MaskByte2");
                UpdateCompareDataMask(MaskByte2, MaskBytes.Byte2);
                UpdateMatchValue();
            }
        }

        private bool _maskByte3;
        public bool MaskByte3
        {
            get { return _maskByte3; }
            set
            {
                if (value == _maskByte3) return;
                _maskByte3 = value;
                OnPropertyChanged("MaskByte3");
                UpdateCompareDataMask(MaskByte3, MaskBytes.Byte3);
                UpdateMatchValue();
            }
        }

        private bool _dataMaskSpecified;
        public bool DataMaskSpecified
        {
            get { return _dataMaskSpecified; }
            set
            {
                if (value == _dataMaskSpecified) return;
                _dataMaskSpecified = value;
                OnPropertyChanged("DataMaskSpecified");
            }
        }
        
        private string _compareDataStr;
        public string CompareDataStr
        {
            get { return _compareDataStr; }
            set
            {
                if (value == _compareDataStr) return;
                _compareDataStr = value;
                OnPropertyChanged("CompareDataStr");
                UpdateMatchValue();
            }
        }

        /// <summary>
        /// Holds the MaskBytes values of the ignored bytes, combined with OR; it raises no change
        /// notice, so only the MaskByte flags and MatchValue show it.
        /// </summary>
        public int CompareDataMask { get; set; }

        private string _matchValue;
        public string MatchValue
        {
            get { return _matchValue; }
            set
            {
                if (value == _matchValue) return;
                _matchValue = value;
                OnPropertyChanged("MatchValue");
            }
        }

        private void InitializeMask()
        {
            // Reads each flag from its bit; each setter then writes the same bit back, so the mask
            // is left as it was.
            MaskByte0 = (CompareDataMask & Convert.ToInt32(MaskBytes.Byte0)) > 0;
            MaskByte1 = (CompareDataMask & Convert.ToInt32(MaskBytes.Byte1)) > 0;
            MaskByte2 = (CompareDataMask & Convert.ToInt32(MaskBytes.Byte2)) > 0;
            MaskByte3 = (CompareDataMask & Convert.ToInt32(MaskBytes.Byte3)) > 0;
        }
        private void UpdateCompareDataMask(bool maskByte, MaskBytes b)
        {
            if (maskByte)
            {
                // Setting or clearing a byte's bit is idempotent, so repeated calls with the same
                // flag change nothing.
                CompareDataMask |= Convert.ToInt32(b);
            }
            else
            {
                CompareDataMask &= ~Convert.ToInt32(b);
            }
        }

        private void UpdateMatchValue()
        {
            int tempMask;
            // Text that does not parse gives an empty match display rather than a stale one.
            if (HelperUtils.TryParse(CompareDataStr, out tempMask))
            {
                MatchValue = HelperUtils.GetMaskedDataString(tempMask, CompareDataMask, Convert.ToInt32(AccessSize));
            }
            else
            {
                MatchValue = "";
            }
        }

        private void InitializeDataMaskForAccessSize()
        {
            // Zeroing the mask first makes InitializeMask clear all four flags.
            CompareDataMask = 0;
            InitializeMask();
            switch (AccessSize)
            {
                // A byte access masks bytes 1 to 3 and a half-word access masks bytes 2 and 3,
                // leaving only the accessed low bytes significant; other sizes keep all four
                // bytes.
                case DataBreakpointAccessSize.Byte:
                    MaskByte1 = MaskByte2 = MaskByte3 = true;
                    break;
                case DataBreakpointAccessSize.HalfWord:
                    MaskByte2 = MaskByte3 = true;
                    break;
            }
            // Also refreshes the display when no flag changed, since setters given an equal value
            // return early.
            UpdateMatchValue();
        }

        protected override string ValidateProperty(string columnName)
        {
            string msg = base.ValidateProperty(columnName);
            // The value is required only while data matching is switched on.
            if (columnName == "CompareDataStr" && DataMaskSpecified)
            {
                if (string.IsNullOrEmpty(CompareDataStr))
                {
                    msg = ValueCannotBeEmpty;
                }
                else
                {
                    int temp;
                    if (!HelperUtils.TryParse(CompareDataStr, out temp))
                    {
                        msg = ValueMustBeNumeric;
                    }
                }
            }
            return msg;
        }

        protected override List<string> GetValidationProperties()
        {
            var properties = new List<string>(base.GetValidationProperties()) {"CompareDataStr"};
            return properties;
        }

        public override void Initialize(DataBreakpointConfig bp)
        {
            base.Initialize(bp);
            DataMaskSpecified = bp.DataMask != null;
            // Clearing the value first leaves it empty when the loaded config has no data mask.
            CompareDataStr = string.Empty;
            // Assigning the field instead of AccessSize skips the mask reset, which would
            // otherwise zero the CompareDataMask loaded below.
            _accessSize = GetAccessSize(bp.ByteCount.GetValueOrDefault(0));
            if (DataMaskSpecified)
            {
                uint byteCount = Convert.ToUInt32(AccessSize);
                // A numeric access size of 0 is treated as 4 bytes, and the value is shown with
                // two hex digits per byte, so a size of 2 gives 4 digits and 0 gives 8.
                byteCount = byteCount == 0 ? 4 : byteCount;
                CompareDataStr = HelperUtils.GetHexString(bp.DataMask.CompareData, byteCount * 2);
                CompareDataMask = bp.DataMask.CompareDataMask;
            }
            // Brings the four flags in line with the loaded mask.
            InitializeMask();
        }

        /// <summary>
        /// Maps a stored byte count to an access size; a count of 3 or one above 4 has no size of
        /// its own and falls back to Default, as does 0.
        /// </summary>
        private DataBreakpointAccessSize GetAccessSize(uint byteCount)
        {
            switch (byteCount)
            {
                case 0:  return DataBreakpointAccessSize.Default;
                case 1:  return DataBreakpointAccessSize.Byte;
                case 2:  return DataBreakpointAccessSize.HalfWord;
                case 3:  return DataBreakpointAccessSize.Default;
                case 4:  return DataBreakpointAccessSize.Word;
                default: return DataBreakpointAccessSize.Default;
            }
        }

        public override DataBreakpointConfig BreakpointConfig
        {
            get
            {
                var bp = base.BreakpointConfig;
                bp.ConfigType = DataBreakpointConfigType.Uc3;
                // Default is saved as no byte count, so loading maps the missing count through 0
                // back to Default.
                if (AccessSize != DataBreakpointAccessSize.Default)
                {
                    bp.ByteCount = (uint)AccessSize;
                }
                else
                {
                    bp.ByteCount = null;
                }
                // With data matching on, the parsed value and the current byte mask form the
                // config's DataMask; otherwise it is null.
                if (DataMaskSpecified)
                {
                    int temp; HelperUtils.TryParse(CompareDataStr, out temp);
                    bp.DataMask = new DataMask
                    {
                        CompareData = temp,
                        CompareDataMask = CompareDataMask
                    };
                }
                else
                {
                    bp.DataMask = null;
                }
                return bp;
            }
        }
    }
}
