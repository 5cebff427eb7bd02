/*
 * Adds an optional data condition to the base setup form: a condition type plus up to two values.
 * ConditionSpecified decides whether the condition is validated and written out. When it is, each
 * value must be non-empty, numeric and between 0 and 255. The second value is required only for
 * the greater-than, less-than and in-range types. Initialize fills these fields from an existing
 * config, and BreakpointConfig tags the result as XMega and attaches either a fresh condition or
 * null.
 */
using ObvaFen.Services;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    internal class XMegaSetupControlViewModel : SetupControlViewModel
    {
        #region Fields
        /// <summary>
        /// DataEqual is the starting type and the one Initialize resets to.
        /// </summary>
        private DataBreakpointConditionType _condition = DataBreakpointConditionType.DataEqual;
        private string _conditionValue1 = string.Empty;
        private string _conditionValue2 = string.Empty;
        /// <summary>
        /// While false, the condition values are never validated and BreakpointConfig clears any
        /// condition.
        /// </summary>
        private bool _conditionSpecified;
        #endregion

        #region ToolTips
        public string DataMatchTip { get { return "Compare the data at specified location based on Condition. Press F1 for more information"; } }
        #endregion

        #region Properties
        public bool ConditionSpecified
        {
            get
            {
                return _conditionSpecified;
            }
            set
            {
                if(value == _conditionSpecified)
                {
                    return;
                }
                _conditionSpecified = value;
                OnPropertyChanged(nameof(ConditionSpecified));
            }
        }

        /// <summary>
        /// Changing the type empties both values before the new type is stored, so values typed for
        /// the old type are lost. The value notifications fire before the ConditionType
        /// notification.
        /// </summary>
        public DataBreakpointConditionType ConditionType
        {
            get
            {
                return _condition;
            }
            set
            {
                if(value == _condition)
                {
                    return;
                }

                ConditionValue1 = string.Empty;
                ConditionValue2 = string.Empty;

                _condition = value;
                OnPropertyChanged(nameof(ConditionType));
            }
        }

        /// <summary>
        /// Every condition type except Ignored. Except removes a pair only if both key and text are
        /// equal, so the text here must match what HelperUtils produces.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> ConditionTypes
        {
            get
            {
                var none = new List<KeyValuePair<string, string>>
                           {
                               new KeyValuePair<string, string>(DataBreakpointConditionType.Ignored.ToString(),
                                                                global::ObvaFen.Framework.EnumExtensions.GetText(DataBreakpointConditionType.Ignored))
                           };
                return HelperUtils.GetAllValuesAndDescriptions<DataBreakpointConditionType>().Except(none);
            }
        }

        public string ConditionValue1
        {
            get
            {
                return _conditionValue1;
            }
            set
            {
                if(value == _conditionValue1)
                {
                    return;
                }
                _conditionValue1 = value;
                OnPropertyChanged(nameof(ConditionValue1));
            }
        }

        public string ConditionValue2
        {
            get
            {
                return _conditionValue2;
            }
            set
            {
                if(value == _conditionValue2)
                {
                    return;
                }
                _conditionValue2 = value;
                OnPropertyChanged(nameof(ConditionValue2));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts from the base result, so Location is still checked, then replaces it for the two
        /// condition values. For example, a value that parses to 300 gives the range message, while
        /// 255 passes.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            var errorMessage = base.ValidateProperty(columnName);

            switch(columnName)
            {
                case nameof(ConditionValue1):
                    if(ConditionSpecified)
                    {
                        if(string.IsNullOrEmpty(ConditionValue1))
                        {
                            errorMessage = ValueCannotBeEmpty;
                        }
                        else
                        {
                            int data;
                            if(!HelperUtils.TryParse(ConditionValue1, out data))
                            {
                                errorMessage = ValueMustBeNumeric;
                            }
                            else if (data < MinimumConditionValue || data > MaximumConditionValue)
                            {
                                errorMessage = ValueMustBeInRange;
                            }
                        }
                    }
                    break;

                // For types other than greater-than, less-than and in-range, the second value is
                // never an error, whatever it contains.
                case nameof(ConditionValue2):
                    if(ConditionSpecified)
                    {
                        if(ConditionType == DataBreakpointConditionType.DataGreaterThan ||
                           ConditionType == DataBreakpointConditionType.DataLessThan    ||
                           ConditionType == DataBreakpointConditionType.DataInRange)
                        {
                            if (string.IsNullOrEmpty(ConditionValue2))
                            {
                                errorMessage = ValueCannotBeEmpty;
                            }
                            else
                            {
                                int data;
                                if (!HelperUtils.TryParse(ConditionValue2, out data))
                                {
                                    errorMessage = ValueMustBeNumeric;
                                }
                                else if (data < MinimumConditionValue || data > MaximumConditionValue)
                                {
                                    errorMessage = ValueMustBeInRange;
                                }
                            }
                        }
                    }
                    break;
            }

            return errorMessage;
        }

        internal const string ValueCannotBeEmpty = "Value cannot be empty";
        internal const string ValueMustBeNumeric = "Value must be numeric";
        /// <summary>
        /// The inclusive bounds 0 and 255 match the text of ValueMustBeInRange.
        /// </summary>
        internal const int    MinimumConditionValue = 0;
        internal const int    MaximumConditionValue = 255;
        internal const string ValueMustBeInRange = "Value must be in range 0 to 255 (Inclusive of 0 and 255)";

        /// <summary>
        /// Copies the base list and adds both value names, so IsSettingsValid also checks the
        /// condition.
        /// </summary>
        protected override List<string> GetValidationProperties()
        {
            return new List<string>(base.GetValidationProperties())
                   {
                       "ConditionValue1",
                       "ConditionValue2"
                   };
        }

        /// <summary>
        /// Resetting the type to DataEqual clears both values first. Values are then set after the
        /// saved type, because setting the type would erase them again. A null bp leaves
        /// ConditionSpecified false, so bp.Condition is never read. Missing inputs are shown as hex
        /// of 0.
        /// </summary>
        public override void Initialize(DataBreakpointConfig bp)
        {
            base.Initialize(bp);
            ConditionType = DataBreakpointConditionType.DataEqual;
            ConditionSpecified = bp?.Condition != null;
            if(ConditionSpecified)
            {
                ConditionType = bp.Condition.ConditionType;
                ConditionValue1 = HelperUtils.GetHexString(bp.Condition.ConditionInput1.GetValueOrDefault(), 2);
                ConditionValue2 = HelperUtils.GetHexString(bp.Condition.ConditionInput2.GetValueOrDefault(), 2);
            }
        }

        /// <summary>
        /// Builds a new condition object on each read. A value that fails to parse leaves its input
        /// unset. The second input is only copied for the three types that use it. With no
        /// condition specified, Condition is nulled, which drops any condition carried over from
        /// the clone made in Initialize.
        /// </summary>
        public override DataBreakpointConfig BreakpointConfig
        {
            get
            {
                var config = base.BreakpointConfig;
                config.ConfigType   = DataBreakpointConfigType.XMega;
                if (ConditionSpecified)
                {
                    config.Condition = new DataBreakpointCondition
                                       {
                                           ConditionType = ConditionType
                                       };
                    int input1;
                    if (HelperUtils.TryParse(ConditionValue1, out input1))
                    {
                        config.Condition.ConditionInput1 = input1;
                    }
                    if (ConditionType == DataBreakpointConditionType.DataGreaterThan ||
                        ConditionType == DataBreakpointConditionType.DataLessThan    ||
                        ConditionType == DataBreakpointConditionType.DataInRange)
                    {
                        int input2;

                        if (HelperUtils.TryParse(ConditionValue2, out input2))
                        {
                            config.Condition.ConditionInput2 = input2;
                        }
                    }
                }
                else
                {
                    config.Condition = null;
                }
                return config;
            }
        }
        #endregion
    }
}
