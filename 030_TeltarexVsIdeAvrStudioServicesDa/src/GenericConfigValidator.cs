using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    /// <summary>
    /// Validator for simulator and generic targets
    /// </summary>
    internal class GenericConfigValidator : DataBreakpointConfigValidator
    {
        public GenericConfigValidator(DataBreakpointConfig config)
            :base(config)
        {}

        //Restrictions for simulator target:
        // - Masks are not supported.
        // - Value based conditions are not supported, only anyChange condition is supported

        public override bool Validate( out string errorMessage )
        {
            // Rejects a location mask, then a data mask, then a condition, reporting only the
            // first. ByteCount is allowed, which the Generic-typed default config created by
            // DataBreakpointInfo depends on.
            if (true == _config.LocationMask.HasValue)
            {
                errorMessage = LocationmaskPropertyIsNotSupported;
                return false;
            }
            else if (null != _config.DataMask)
            {
                errorMessage = DatamaskPropertyIsNotSupported;
                return false;
            }
            else if (null != _config.Condition )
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
