/*
 * Checks a data breakpoint config for Mega targets, rejecting a set byte count, a data mask or a
 * condition.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    internal class MegaConfigValidator:DataBreakpointConfigValidator
    {
        public MegaConfigValidator(DataBreakpointConfig config)
            : base(config)
        { }

        //Restrictions for Mega (ATmega2560) target:
        // - ByteCount/Masks are not supported.
        // - Value based conditions are not supported, only anyChange condition is supported

        public override bool Validate(out string errorMessage)
        {
            // Checks run in this order and the first match decides the message, so a config with
            // ByteCount 2 and a Condition reports only the ByteCount error. LocationMask is not
            // checked here.
            if (true == _config.ByteCount.HasValue)
            {
                errorMessage = BytecountPropertyIsNotSupported;
                return false;
            }
            else if ( null != _config.DataMask )
            {
                errorMessage = DatamaskPropertyIsNotSupported;
                return false;
            }
            else if ( null != _config.Condition)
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
