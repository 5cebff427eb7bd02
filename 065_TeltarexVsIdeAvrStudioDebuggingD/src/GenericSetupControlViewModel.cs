/*
 * View model for a generic data breakpoint that watches a run of address locations given by a byte
 * count. It extends the shared setup view model with one text field. The count is kept as text so
 * the UI can bind to it, is validated through the base class's property list, and is parsed back
 * into the config when BreakpointConfig is read.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    public class GenericSetupControlViewModel : SetupControlViewModel
    {
        internal const string ByteCountCannotBeEmpty = "Byte Count cannot be empty";
        internal const string ByteCountMustBeNumeric = "Byte Count must be numeric";
        internal const string ByteCountMustBeGreaterThanZero = "Byte Count must be greater than 0";

        public string ByteCountTip { get { return "Number of address locations to monitor starting at Location address"; } }

        /// <summary>
        /// Starts at 2, matching the fallback used when a loaded config has no byte count.
        /// </summary>
        private string _byteCountStr = "2";
        public string ByteCountStr
        {
            get { return _byteCountStr; }
            set
            {
                if (value == _byteCountStr) return;
                _byteCountStr = value;
                OnPropertyChanged("ByteCountStr");
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            string msg = base.ValidateProperty(columnName);
            if (columnName == "ByteCountStr")
            {
                if (string.IsNullOrEmpty(ByteCountStr))
                {
                    msg = ByteCountCannotBeEmpty;
                }
                else
                {
                    uint temp;
                    if (!HelperUtils.TryParse(ByteCountStr, out temp))
                    {
                        msg = ByteCountMustBeNumeric;
                    }
                    else if (temp <= 0)
                    {
                        msg = ByteCountMustBeGreaterThanZero;
                    }
                }
            }
            return msg;
        }

        protected override List<string> GetValidationProperties()
        {
            // Adds ByteCountStr to the inherited names so it is validated alongside the base
            // fields.
            var properties = new List<string>(base.GetValidationProperties()) { "ByteCountStr" };
            return properties;
        }

        public override void Initialize(DataBreakpointConfig bp)
        {
            base.Initialize(bp);
            ByteCountStr = bp.ByteCount.GetValueOrDefault(2).ToString();
        }
        public override DataBreakpointConfig BreakpointConfig
        {
            get
            {
                uint tempByteCount; HelperUtils.TryParse(ByteCountStr, out tempByteCount);
                var bp = base.BreakpointConfig;
                // Tags the base config as Generic and fills in the parsed byte count.
                bp.ConfigType = DataBreakpointConfigType.Generic;
                bp.ByteCount = tempByteCount;
                return bp;
            }
        }
    }
}
