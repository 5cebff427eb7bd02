/*
 * View model for a Mega data breakpoint, where an optional location mask widens the break location
 * into a set of addresses. Setting LocationMask evaluates it into MaskAddress, whose setter raises
 * a change for MaskAddressStr and recomputes AddressRange; setting Location recomputes
 * AddressRange too. AddressRange is a 16-bit binary picture of the location, with each bit that
 * the mask clears shown as X. Initialize loads a config into these fields, and BreakpointConfig
 * turns them back into a config tagged Mega.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    class MegaSetupControlViewModel : SetupControlViewModel
    {
        /// <summary>
        /// Numeric form of the mask, written only through MaskAddress so the string form and the
        /// range stay in step.
        /// </summary>
        private ulong _maskaddress;
        internal const string LocationMaskCannotBeEmpty = "Location Mask cannot be empty";
        internal const string LocationMaskMustBeNumeric = "Location Mask must be numeric";
        internal const string LocationMaskMustBeWithValidRange = "Location Mask must be between 1 and 0xFFFF";
        internal const string LocationAddrMustBeWithValidRange = "Location must be between 1 and 0xFFFF";

        private void ComputeAddressRange()
        {
            try
            {
                // Both values must fit in 16 bits and the location must be nonzero; otherwise the
                // range is cleared.
                if (FromHex(MaskAddressStr) >= 0 && FromHex(MaskAddressStr) <= 0xFFFF && 
                    FromHex(LocationAddressStr) > 0 && FromHex(LocationAddressStr) <= 0xFFFF)
                {
                    string maskValue = Convert.ToString(FromHex(MaskAddressStr), 2).ToString(CultureInfo.InvariantCulture).PadLeft(16, '0');
                    var lAddr = new StringBuilder(Convert.ToString(FromHex(LocationAddressStr), 2).ToString(CultureInfo.InvariantCulture).PadLeft(16, '0'));
                    // Bits line up by index because both strings are padded to 16 characters, most
                    // significant first; for example, mask 0xFFF0 and location 0x0123 give
                    // 0b000000010010XXXX.
                    for (int i = 15; i >= 0; i--)
                    {
                        if (maskValue[i] == '0')
                            lAddr[i] = 'X';
                    }
                    AddressRange = "0b" + lAddr;
                }
                else
                {
                    AddressRange = string.Empty;
                }
            }
            catch(FormatException)
            {
                // Unreadable hex text leaves an empty range instead of propagating the exception.
                AddressRange = string.Empty;
            }
        }

        public string AddresssMaskTip
        {
            get { return "Use address mask to break on more than one address or a range of address on particular access."; }
        }
        public string MaskTip
        {
            get { return "Bits with value 1 in the mask are significant bits and 0 are don't care bits. Press F1 for more information"; }
        }
        public string MaskedAddrTip
        {
            get { return "Range of matching addresses (binary format) on which program can break. 'X' represents don't care bits"; }
        }

        /// <summary>
        /// Parses hex text and also accepts a parenthesised "(0x" form: "(0x00FF)" loses its "(0x"
        /// prefix and everything from ")" on, leaving "00FF", which gives 255. Any other input is
        /// parsed whole as hex digits.
        /// </summary>
        public static int FromHex(string value)
        {
            if (value.StartsWith("(0x", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(3);
                value = value.Split(')')[0];
            }
            return int.Parse(value, NumberStyles.HexNumber);
        }

        private string _addressRange = string.Empty;
        public string AddressRange
        {
            get { return _addressRange; }
            set
            {
                if(value == _addressRange) return;
                _addressRange = value;
                OnPropertyChanged("AddressRange");
            }
        }

        private string _locationMask = string.Empty;
        public string LocationMask
        {
            get { return _locationMask; }
            set
            {
                if (string.Compare(value, _locationMask, StringComparison.Ordinal) == 0)
                    return;

                _locationMask = value;
                OnPropertyChanged("LocationMask");
                // Evaluating the text into MaskAddress is what drives the recomputed address
                // range.
                MaskAddress = ExpressionUtils.Evaluate(_locationMask);
            }
        }

        private bool _maskConditionSpecified;
        public bool MaskConditionSpecified
        {
            get { return _maskConditionSpecified; }
            set 
            {
                if(value == _maskConditionSpecified) return;
                _maskConditionSpecified = value;
                OnPropertyChanged("MaskConditionSpecified");
            }
        }

        public string MaskAddressStr
        {
            // Read-only; its change is raised from the MaskAddress setter.
            get { return "(" + HelperUtils.GetHexString(_maskaddress, 8) + ")"; }
        }

        public ulong MaskAddress
        {
            get { return _maskaddress; }
            set
            {
                if(value == _maskaddress) return;
                _maskaddress = value;
                OnPropertyChanged("MaskAddressStr");
                ComputeAddressRange();
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            string msg = base.ValidateProperty(columnName);
            switch (columnName)
            {
                case "LocationMask":
                    // The mask is checked only when the user has opted into a mask condition.
                    if (MaskConditionSpecified)
                    {
                        if (string.IsNullOrEmpty(LocationMask))
                        {
                            msg = LocationMaskCannotBeEmpty;
                            break;
                        }

                        uint tempMask;
                        if (!HelperUtils.TryParse(LocationMask, out tempMask))
                        {
                            msg = LocationMaskMustBeNumeric;
                            break;
                        }

                        // tempMask is unsigned, so in effect only the upper bound is tested.
                        if (!(tempMask >= 0 && tempMask <= 0xFFFF))
                            msg = LocationMaskMustBeWithValidRange;
                    }
                    break;
                case "Location":
                    // The location text is read through FromHex and must lie between 1 and 0xFFFF.
                    if (FromHex(LocationAddressStr) < 1 || FromHex(LocationAddressStr) > 0xFFFF)
                    {
                        msg = LocationAddrMustBeWithValidRange;
                    }
                    break;
            }
            return msg;
        }

        protected override List<string> GetValidationProperties()
        {
            var properties = new List<string>(base.GetValidationProperties())
            {
                "LocationMask",
            };
            return properties;
        }
        public override string Location
        {
            get { return base.Location; }
            set
            {
                // Recomputes the range after the base stores the location, since the masked
                // picture depends on both values.
                base.Location = value;
                ComputeAddressRange();
            }
        }

        public override void Initialize(DataBreakpointConfig bp)
        {
            base.Initialize(bp);
            // A config with a mask turns the mask condition on; the mask's hex text then flows
            // through LocationMask into MaskAddress and AddressRange.
            MaskConditionSpecified = bp.LocationMask != null;

            if (MaskConditionSpecified)
            {
                LocationMask = HelperUtils.GetHexString(bp.LocationMask.GetValueOrDefault(0), 8);
            }
        }

        public override DataBreakpointConfig BreakpointConfig
        {
            get
            {
                var bp = base.BreakpointConfig;
                bp.ConfigType = DataBreakpointConfigType.Mega;
                if (MaskConditionSpecified)
                {
                    // The mask text is parsed as written here, separately from the expression
                    // evaluation that fed MaskAddress.
                    int tempMask; HelperUtils.TryParse(LocationMask, out tempMask);
                    bp.LocationMask = tempMask;
                }
                else
                {
                    // Without a mask condition the config's mask is set to null, so any earlier
                    // mask is dropped.
                    bp.LocationMask = null;
                }
                return bp;
            }
        }
    }
}
