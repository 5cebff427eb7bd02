using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    internal class ARMConfigValidator:DataBreakpointConfigValidator
    {
        public ARMConfigValidator(DataBreakpointConfig config)
            : base(config)
        { }

        //Restrictions for CM3 target:
        // - Location masks are not supported.
        // - Compare value based conditions are not supported, only anyChange condition is supported

        public override bool Validate(out string errorMessage)
        {
            // Checks run in order and only the first failing property is reported, so the location
            // mask is reported ahead of a condition. ByteCount and DataMask are not checked for
            // this target.
            if (true == _config.LocationMask.HasValue)
            {
                errorMessage = LocationmaskPropertyIsNotSupported;
                return false;
            }
            else if (null != _config.Condition)
            {
                errorMessage = ConditionPropertyIsNotSupported;
                return false;
            }
            else
            {
                errorMessage = string.Empty;
                return true;
            }
        }
    }
}
