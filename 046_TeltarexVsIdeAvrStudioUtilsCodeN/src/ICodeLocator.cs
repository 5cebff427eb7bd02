/*
 * Contract for mapping one address, or an address range, to source locations.
 */
using System.Collections.Generic;
using TCF = Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    public interface ICodeLocator
    {
        TCF.CodeLocation GetCodeLocation(ulong address);
        List<TCF.CodeLocation> GetCodeLocations(ulong startAddress, ulong endAddress);
    }
}
