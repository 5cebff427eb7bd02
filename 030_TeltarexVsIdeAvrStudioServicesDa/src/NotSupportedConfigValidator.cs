/*
 * Rejects every config, whatever it holds, with the device-and-tool message; GetValidator returns
 * it for unmapped ConfigType values.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    internal class NotSupportedConfigValidator: DataBreakpointConfigValidator
    {
        public NotSupportedConfigValidator(DataBreakpointConfig config) : base(config) { }
        public override bool Validate(out string errorMessage)
        {
            errorMessage = DeviceAndToolCombinationNotSupported;
            return false;
        }
    }
}
