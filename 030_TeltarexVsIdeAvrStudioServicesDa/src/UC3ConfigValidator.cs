using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    internal class UC3ConfigValidator:DataBreakpointConfigValidator
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="config"></param>
        public UC3ConfigValidator(DataBreakpointConfig config)
            :base(config)
        { }

        //Restrictions for UC3 target:
        // - Location masks are not supported.
        // - Compare value based conditions are not supported, only anyChange condition is supported
        public override bool Validate(out string errorMessage)
        {
            // First failure wins: a location mask is reported before a condition. ByteCount and
            // DataMask pass unchecked, the same rules as the ARM validator.
            if (true == _config.LocationMask.HasValue )
            {
                errorMessage = LocationmaskPropertyIsNotSupported;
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
