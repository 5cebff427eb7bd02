/*
 * Holds a breakpoint configuration and checks it against what a target family can do. GetValidator
 * picks a subclass from the config's ConfigType, and the caller then calls Validate on it.
 * Validate returns false with one of the shared message constants for the first property that
 * family rejects. The base Validate accepts any config, and unmapped types get a validator that
 * rejects everything.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    internal class DataBreakpointConfigValidator
    {
        /// <summary>
        /// Set once by the constructor and never null afterwards; the subclasses read it in their
        /// Validate overrides.
        /// </summary>
        protected global::ObvaFen.Services.DataBreakpointConfig _config;

        /// <summary>
        /// Message texts shared by all subclasses, so callers can compare a returned error against
        /// these constants.
        /// </summary>
        public const string DeviceAndToolCombinationNotSupported = "Data Breakpoint configuration is not supported by this Device and Tool combination";
        public const string LocationmaskPropertyIsNotSupported = "LocationMask property is not supported";
        public const string ConditionPropertyIsNotSupported = "Condition property is not supported";
        public const string BytecountPropertyIsNotSupported = "ByteCount property is not supported";
        public const string DatamaskPropertyIsNotSupported = "DataMask property is not supported";
        public DataBreakpointConfigValidator(global::ObvaFen.Services.DataBreakpointConfig config)
        {
            // Rejecting null here lets every Validate override read _config without its own null
            // checks.
            if (null == config )
            {
                throw new ArgumentNullException("config");
            }
            _config = config;
        }

        /// <summary>
        /// Returns validator based on valid target
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static DataBreakpointConfigValidator GetValidator(global::ObvaFen.Services.DataBreakpointConfig config)
        {
            // Each known ConfigType maps to one validator; any other value falls to
            // NotSupportedConfigValidator, so a config of an unmapped type never validates.
            switch (config.ConfigType)
            {
                case global::ObvaFen.Services.DataBreakpointConfigType.Generic :
                    return new GenericConfigValidator(config);
                case global::ObvaFen.Services.DataBreakpointConfigType.UC3 :
                    return new UC3ConfigValidator(config);
                case global::ObvaFen.Services.DataBreakpointConfigType.ARM :
                    return new ARMConfigValidator(config);
                case global::ObvaFen.Services.DataBreakpointConfigType.Mega :
                    return new MegaConfigValidator(config);
                case global::ObvaFen.Services.DataBreakpointConfigType.XMega :
                    return new XMegaConfigValidator(config);
                default:
                    return new NotSupportedConfigValidator(config);
            }

        }

        /// <summary>
        /// Validates Data breakpoint configuration based on target
        /// Returns true if valid.In case of error, message will have appropriate message.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public virtual bool Validate(out string errorMessage)
        {
            // The base accepts everything, so success is signalled by true together with an empty
            // message.
            errorMessage = string.Empty;
            return true;
        }
    }
}
