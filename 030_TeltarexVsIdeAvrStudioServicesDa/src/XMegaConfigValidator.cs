using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    /// <summary>
    /// Validator for Atxmega devices
    /// </summary>
    internal class XMegaConfigValidator : DataBreakpointConfigValidator
    {
        public XMegaConfigValidator(DataBreakpointConfig config)
            : base(config)
        { }

        //Restrictions for XMega/Tiny targets:
        // - ByteCount/Masks are not supported.
        // - Value based conditions are supported

        public override bool Validate(out string errorMessage)
        {
            // ByteCount is checked before DataMask and only the first failure is reported.
            // Condition and LocationMask are accepted, unlike on Mega.
            if (true == _config.ByteCount.HasValue)
            {
                errorMessage = BytecountPropertyIsNotSupported;
                return false;
            }
            else if (null != _config.DataMask)
            {
                errorMessage = DatamaskPropertyIsNotSupported;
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
