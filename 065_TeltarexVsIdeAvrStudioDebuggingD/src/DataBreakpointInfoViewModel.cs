/*
 * Holds the display state of one data breakpoint row, copied from an IDataBreakpoint by
 * SetProperties, which the constructor calls and which can be called again to refresh the row.
 * Most setters skip unchanged values and raise PropertyChanged for themselves. Some setters also
 * notify computed properties, such as HitCountStr, WhenHitStr and CurrentBreakpointImage, which
 * are rebuilt from the fields on every read. The image comes from BreakpointImageFinder, which is
 * handed the whole view model.
 */
using ObvaFen.Services;
using System.Windows.Media.Imaging;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    using ToolWindow;
    using Microsoft.VisualStudio.Debugger.Interop;
    using ViewModel;

    /// <summary>
    /// ViewModel representing each of row of listview in contextualised mode
    /// </summary>
    internal class DataBreakpointInfoViewModel : DataBreakpointViewModelBase
    {
        #region Fields
        private string _id;
        private string _location;
        /// <summary>
        /// Nullable, so a configuration without a byte count is shown as no value rather than zero.
        /// </summary>
        private uint? _byteCount;
        private DataBreakpointAccessMode _accessMode;
        private DataBreakpointState _state;
        private bool _status;
        private string _message;
        private string _address;
        private bool _highlight;
        /// <summary>
        /// This field and the next two hold masks already formatted as eight-digit hex text, or an
        /// empty string when the configuration has no mask.
        /// </summary>
        private string _maskValueStr;
        private string _maskStr;
        private string _locationMaskStr;
        /// <summary>
        /// Null when the breakpoint has no condition; the two value fields then hold empty strings.
        /// </summary>
        private DataBreakpointConditionType? _conditionType;
        private string _conditionValue1;
        private string _conditionValue2;
        private DataBreakpointTriggerInfo _whenHitTriggerInfo;
        #endregion

        #region Properties
        /// <summary>
        /// Starts true; SetProperties sets it to true while copying and then restores whatever
        /// value it had before the call.
        /// </summary>
        private bool _editable = true;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if(_location != value)
                {
                    _location = value;
                    OnPropertyChanged(nameof(Location));
                }
            }
        }

        public uint?  ByteCount
        {
            get
            {
                return _byteCount;
            }
            set
            {
                if(_byteCount != value)
                {
                    _byteCount = value;
                    OnPropertyChanged(nameof(ByteCount));
                }
            }
        }

        public DataBreakpointAccessMode AccessMode
        {
            get
            {
                return _accessMode;
            }
            set
            {
                if(_accessMode != value)
                {
                    _accessMode = value;
                    OnPropertyChanged(nameof(AccessMode));
                }
            }
        }

        /// <summary>
        /// A state change also notifies CurrentBreakpointImage, so a bound icon is fetched again
        /// for the new state.
        /// </summary>
        public DataBreakpointState State
        {
            get
            {
                return _state;
            }
            set
            {
                if(_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                    OnPropertyChanged(nameof(CurrentBreakpointImage));
                }
            }
        }

        /// <summary>
        /// Mirrors Config.Enable, and like State it refreshes the breakpoint image when it changes.
        /// </summary>
        public bool Status
        {
            get
            {
                return _status;
            }
            set
            {
                if(_status != value)
                {
                    _status = value;
                    OnPropertyChanged(nameof(Status));
                    OnPropertyChanged(nameof(CurrentBreakpointImage));
                }
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if(_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                if(_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        public bool Highlight
        {
            get
            {
                return _highlight;
            }
            set
            {
                if(_highlight != value)
                {
                    _highlight = value;
                    OnPropertyChanged(nameof(Highlight));
                }
            }
        }
        public string MaskValueStr
        {
            get { return _maskValueStr; }
            set
            {
                if(value == _maskValueStr)
                {
                    return;
                }
                _maskValueStr = value;
                OnPropertyChanged(nameof(MaskValueStr));
            }
        }

        public string MaskStr
        {
            get { return _maskStr; }
            set
            {
                if(value == _maskStr)
                {
                    return;
                }
                _maskStr = value;
                OnPropertyChanged(nameof(MaskStr));
            }
        }

        public string LocationMaskStr
        {
            get { return _locationMaskStr; }
            set
            {
                if (value == _locationMaskStr)
                {
                    return;
                }
                _locationMaskStr = value;
                OnPropertyChanged(nameof(LocationMaskStr));
            }
        }

        public DataBreakpointConditionType? ConditionType
        {
            get { return _conditionType; }
            set
            {
                if(value == _conditionType)
                {
                    return;
                }
                _conditionType = value;
                OnPropertyChanged(nameof(ConditionType));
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

        /// <summary>
        /// Text that WhenHitStr shows when no enabled trigger is attached.
        /// </summary>
        private const string Break = "Break";
        private uint _hitcount;
        private enum_BP_PASSCOUNT_STYLE _hitCountType;
        private uint _currenthitcount;

        /// <summary>
        /// Has no equality check and notifies only HitCountStr, the text that displays this count.
        /// </summary>
        public uint HitCount
        {
            get
            {
                return _hitcount;
            }
            set
            {
                _hitcount = value;
                OnPropertyChanged(nameof(HitCountStr));
            }
        }

        /// <summary>
        /// Notifies both the hit-count text and the image, since the style changes what HitCountStr
        /// shows and is visible to the image lookup.
        /// </summary>
        public enum_BP_PASSCOUNT_STYLE HitCountType
        {
            get
            {
                return _hitCountType;
            }
            set
            {
                _hitCountType = value;
                OnPropertyChanged(nameof(HitCountStr));
                OnPropertyChanged(nameof(CurrentBreakpointImage));
            }
        }

        /// <summary>
        /// Like HitCount, always notifies HitCountStr, even when the value is unchanged.
        /// </summary>
        public uint CurrentHitCount
        {
            get
            {
                return _currenthitcount;
            }

            set
            {
                _currenthitcount = value;
                OnPropertyChanged(nameof(HitCountStr));
            }
        }

        /// <summary>
        /// Starts from the description mapped to the style, appends the target count unless the
        /// style is BP_PASSCOUNT_NONE, and appends the live count unless the state is Inactive. For
        /// example, a style described as D with count 5, current count 2 and an active state gives
        /// "D5 (currently 2)". With BP_PASSCOUNT_NONE and an inactive state, only the description
        /// is returned.
        /// </summary>
        public string HitCountStr
        {
            get
            {
                var hitCountStr = EnumDescriptionConverter.MapHitCountToDescription[HitCountType];
                if (HitCountType != enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_NONE)
                    hitCountStr += _hitcount;
                if (State != DataBreakpointState.Inactive)
                    hitCountStr += string.Format(" (currently {0})", _currenthitcount);
                return hitCountStr;
            }
        }

        /// <summary>
        /// May be null; WhenHitStr treats null the same as a disabled trigger.
        /// </summary>
        public DataBreakpointTriggerInfo WhenHitTriggerInfo
        {
            get
            {
                return _whenHitTriggerInfo;
            }
            set
            {
                _whenHitTriggerInfo = value;
                OnPropertyChanged(nameof(WhenHitStr));
                OnPropertyChanged(nameof(CurrentBreakpointImage));
            }
        }

        /// <summary>
        /// Shows "Print message '…'" with the trigger's message only when a trigger exists and is
        /// enabled; otherwise it shows Break.
        /// </summary>
        public string WhenHitStr
        {
            get
            {
                var whenHitStr = Break;
                if((WhenHitTriggerInfo != null) && WhenHitTriggerInfo.IsEnabled)
                {
                    whenHitStr = string.Format("Print message '{0}'", WhenHitTriggerInfo.Message);
                }
                return whenHitStr;
            }
        }

        /// <summary>
        /// Not cached; every read asks BreakpointImageFinder again, which is why the setters that
        /// affect the icon raise this name.
        /// </summary>
        public BitmapImage CurrentBreakpointImage
        {
            get
            {
                return BreakpointImageFinder.GetBreakpointImage(this);
            }
        }

        /// <summary>
        /// Has no equality check, so every assignment raises PropertyChanged.
        /// </summary>
        public bool Editable
        {
            get
            {
                return _editable;
            }
            set
            {
                _editable = value;
                OnPropertyChanged(nameof(Editable));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// CurrentHitCount is zeroed after SetProperties, which discards the live count just copied
        /// from info.
        /// </summary>
        public DataBreakpointInfoViewModel(IDataBreakpoint info)
        {
            SetProperties(info);
            CurrentHitCount = 0;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies every displayed field from info and its Config, replacing absent optional parts
        /// with empty strings, zero or BP_PASSCOUNT_NONE. Editable is forced to true for the
        /// duration of the copy and restored at the end. Because its setter always notifies,
        /// Editable raises PropertyChanged twice per call.
        /// </summary>
        public void SetProperties(IDataBreakpoint info)
        {
            Id = info.Id;
            Status = info.Config.Enable;
            Message = info.Message;
            Address = info.Address;
            State = info.State;
            var initialEditState = Editable;
            Editable = true;
            Location = info.Config.Location;
            
                // A missing location mask becomes an empty string; a present mask is shown as
                // eight hex digits.
                LocationMaskStr = info.Config.LocationMask != null ? HelperUtils.GetHexString(info.Config.LocationMask.Value, 8) : "";
            ByteCount = info.Config.ByteCount;
            AccessMode = info.Config.AccessMode;
            // Both data-mask strings come from the same DataMask object and are empty together
            // when it is absent.
            MaskValueStr = info.Config.DataMask != null ? HelperUtils.GetHexString(info.Config.DataMask.CompareData, 8) : "";
            MaskStr = info.Config.DataMask != null ? HelperUtils.GetHexString(info.Config.DataMask.CompareDataMask, 8) : "";

            // The null-conditional leaves ConditionType null when there is no condition.
            ConditionType = info.Config.Condition?.ConditionType;
            // Condition inputs are formatted with two hex digits, unlike the eight-digit masks.
            ConditionValue1 = (info.Config.Condition != null && (info.Config.Condition.ConditionInput1 != null)) ? HelperUtils.GetHexString(info.Config.Condition.ConditionInput1, 2) : "";
            ConditionValue2 = (info.Config.Condition != null && (info.Config.Condition.ConditionInput2 != null)) ? HelperUtils.GetHexString(info.Config.Condition.ConditionInput2, 2) : "";
            
            // Without HitCountInfo the count is 0 and the style is NONE, so HitCountStr shows only
            // the description and, if active, the current count.
            HitCount = (uint)(info.Config.HitCountInfo != null ? info.Config.HitCountInfo.HitCount : 0);
            HitCountType = info.Config.HitCountInfo != null ? info.Config.HitCountInfo.HitCountType : enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_NONE;

            WhenHitTriggerInfo = info.Config.TriggerInfo;
            CurrentHitCount = info.CurrentHitCount;
            // Puts back the Editable value captured before the copy.
            Editable = initialEditState;
        }
        #endregion
    }
}
