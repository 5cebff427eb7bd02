/*
 * Pairs a trace address with its resolved code location, which may be null. Opening a null
 * location happens only when the caller asks for the fallback.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceStack
{
    public class CodeLocationInfo
    {
        public CodeLocationInfo(ulong address, CodeLocation? codeLocation)
        {
            CodeLocation = codeLocation;
            Address = address;
        }

        public ulong Address { get; private set; }

        public CodeLocation? CodeLocation { get; private set; }
    }
}
