/*
 * Picks and backs the setup form used to define a data breakpoint. SetupControlViewModelSelector
 * maps the current configuration type to one of the view model subclasses. The base
 * SetupControlViewModel keeps Location and AccessMode and validates through IDataErrorInfo. It
 * turns the entered values into a DataBreakpointConfig. Initialize loads a clone of an existing
 * config, and BreakpointConfig writes the current fields back into that clone. Subclasses add
 * fields by overriding ValidateProperty, GetValidationProperties and the same two members.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    using System.ComponentModel;
    using System.Linq;


    public class SetupControlViewModelSelector
    {
        /// <summary>
        /// Returns null when the configuration type has no matching case.
        /// </summary>
        public static SetupControlViewModel GetViewModel()
        {
            var selector = new SetupControlViewModelSelector();
            return selector.GetViewModelInternal();
        }

        internal SetupControlViewModel GetViewModelInternal()
        {
            switch(GetConfigType())
            {
                case DataBreakpointConfigType.SerialUpdi:
                    return new GenericSetupControlViewModel();
                case DataBreakpointConfigType.Uc3:
                    return new UC3SetupControlViewModel();
                case DataBreakpointConfigType.Arm:
                    return new ArmSetupControlViewModel();
                case DataBreakpointConfigType.Mega:
                    return new MegaSetupControlViewModel();
                case DataBreakpointConfigType.XMega:
                    return new XMegaSetupControlViewModel();
            }

            // Reached for any config type not listed above; callers get no view model.
            return null;
        }

        /// <summary>
        /// Overridable source of the config type; the default asks the global
        /// DataBreakpointConfigSelector.
        /// </summary>
        protected virtual DataBreakpointConfigType GetConfigType()
        {
            return DataBreakpointConfigSelector.GetConfigType();
        }
    }

    public class SetupControlViewModel : DataBreakpointViewModelBase, IDataErrorInfo
    {
        private string _location = string.Empty;
        private DataBreakpointAccessMode _accessMode = DataBreakpointAccessMode.ReadOrWrite;
        internal const string LocationCannotBeEmpty = "Location cannot be empty";

        internal bool _locationResolutionHasWarning;
        private string _locationResolutionWarning;

        public string LocationTip { get { return "You can enter a specific address or an expression that evaluates to an address in RAM"; } }
        public string AccesssModeTip { get { return "Program breaks at the specified location for the access mode (Read, Write, Read or Write)"; } }

        /// <summary>
        /// Used as-is until Initialize receives a non-null config, so a new breakpoint starts as
        /// enabled ReadOrWrite.
        /// </summary>
        private DataBreakpointConfig _config = new DataBreakpointConfig()
                                               {
                                                   AccessMode = DataBreakpointAccessMode.ReadOrWrite,
                                                   Enable     = true
                                               };
        private ulong _address;

        /// <summary>
        /// Returns null for a valid property; the base only checks that Location is not null or
        /// empty.
        /// </summary>
        protected virtual string ValidateProperty(string columnName)
        {
            string errorMessage = null;
            if(columnName == "Location" && string.IsNullOrEmpty(Location))
            {
                errorMessage = LocationCannotBeEmpty;
            }

            return errorMessage;
        }

        /// <summary>
        /// Names checked by IsSettingsValid; subclasses append their own names to this list.
        /// </summary>
        protected virtual List<string> GetValidationProperties()
        {
            return new List<string>
                   {
                       "Location"
                   };
        }

        /// <summary>
        /// Works on a clone, so the caller's config object is not changed by edits. A null argument
        /// keeps the defaults.
        /// </summary>
        public virtual void Initialize(DataBreakpointConfig bp)
        {
            if(bp != null)
            {
                _config = bp.Clone();
                Location = _config.Location;
                AccessMode = _config.AccessMode;
            }
        }

        /// <summary>
        /// Writes Location, AccessMode and the symbol's data type into the same _config instance
        /// and returns it. Each read therefore hands out one shared object rather than a copy.
        /// </summary>
        public virtual DataBreakpointConfig BreakpointConfig
        {
            get
            {
                _config.Location = Location;
                _config.AccessMode = AccessMode;

                string type;
                ExpressionUtils.GetDatatypeofSymbol(Location, out type);
                _config.DataType = type;
                return _config;
            }
        }

        /// <summary>
        /// No object-level error; all errors are reported per property through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        public virtual bool LocationResolutionHasWarning
        {
            get
            {
                return _locationResolutionHasWarning;
            }
            set
            {
                _locationResolutionHasWarning = value;
                OnPropertyChanged(nameof(LocationResolutionHasWarning));
            }
        }

        public string LocationResolutionWarning
        {
            get
            {
                return _locationResolutionWarning;
            }
            set
            {
                _locationResolutionWarning = value;
                OnPropertyChanged(nameof(LocationResolutionWarning));
            }
        }

        // Called by validation framework to perform validation.
        public string this[string columnName]
        {
            get
            {
                return ValidateProperty(columnName);
            }
        }

        /// <summary>
        /// Runs the indexer for each listed name and is true only if every one returns null. A null
        /// list counts as valid.
        /// </summary>
        public bool IsSettingsValid
        {
            get
            {
                var properties = GetValidationProperties();
                return properties == null || properties.All(prop => this[prop] == null);
            }
        }


        /// <summary>
        /// Ordinal comparison means a change in case alone counts as a new location. Each new value
        /// is evaluated to an address and checked for a resolution warning. The warning text is
        /// only replaced when a warning exists, so earlier text stays while the flag is false.
        /// </summary>
        public virtual string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (string.Compare(value, _location, System.StringComparison.Ordinal) == 0)
                {
                    return;
                }
                _location = value;
                OnPropertyChanged(nameof(Location));
                LocationAddress = ExpressionUtils.Evaluate(_location);

                string warning;
                LocationResolutionHasWarning = HelperUtils.LocationResolutionHasWarning(_location, out warning);
                if (LocationResolutionHasWarning)
                {
                    LocationResolutionWarning = warning;
                }
            }
        }

        /// <summary>
        /// The eight-digit hex form of the resolved address from HelperUtils, wrapped in
        /// parentheses.
        /// </summary>
        public string LocationAddressStr
        {
            get
            {
                return "(" + HelperUtils.GetHexString(_address, 8) + ")";
            }
        }

        /// <summary>
        /// Only LocationAddressStr is notified, since that is the form shown in the form.
        /// </summary>
        public ulong LocationAddress
        {
            get
            {
                return _address;
            }
            set
            {
                if (value == _address)
                {
                    return;
                }
                _address = value;
                OnPropertyChanged(nameof(LocationAddressStr));
            }
        }

        public virtual DataBreakpointAccessMode AccessMode
        {
            get { return _accessMode; }
            set
            {
                if(value == _accessMode)
                {
                    return;
                }
                _accessMode = value;
                OnPropertyChanged(nameof(AccessMode));
            }
        }

        /// <summary>
        /// Key and description pairs for every access mode, used to fill a selection list.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> AccessModes
        {
            get { return HelperUtils.GetAllValuesAndDescriptions<DataBreakpointAccessMode>(); }
        }
    }
}
