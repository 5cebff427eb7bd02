/*
 * Contract for showing a code position from an address and an optional source location.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    public interface ICodeOpener
    {
        void OpenCode(Tuple<ulong, Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.CodeLocation> codeLocationInfo);
    }
}
