/*
 * Declares lookups that return code locations for one program address or for a range between two
 * addresses.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    public interface ICodeLocationHelper
    {
        IEnumerable<CodeLocation> GetCodeLocations(ulong address);
        IEnumerable<CodeLocation> GetCodeLocations(ulong fromAddress, ulong toAddress);
    }
}
