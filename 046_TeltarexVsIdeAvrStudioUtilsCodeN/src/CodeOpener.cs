/*
 * Decides how to show a code position. A source location, when present, goes to the source
 * navigator; otherwise the raw address goes to the disassembly navigator. Both navigators must be
 * non-null at construction.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{

    class CodeOpener : ICodeOpener
    {
        private readonly ISourceNavigator _sourceNavigater;
        private readonly IDisassemblyNavigator _disassemblyNavigater;

        public CodeOpener(ISourceNavigator sourceNavigater, IDisassemblyNavigator disassemblyNavigater)
        {
            if (null == sourceNavigater)
            {
                throw new ArgumentNullException("sourceNavigater");
            }

            if (null == disassemblyNavigater)
            {
                throw new ArgumentNullException("disassemblyNavigater");
            }
            _sourceNavigater = sourceNavigater;
            _disassemblyNavigater = disassemblyNavigater;
        }

        public void OpenCode(Tuple<ulong, Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.CodeLocation> codeLocationInfo)
        {
            // Item1 (the address) is used only when Item2 has no source location, for example for
            // code with no line information.
            if (codeLocationInfo.Item2 != null)
            {
                Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.CodeLocation codeLocation = codeLocationInfo.Item2;
                _sourceNavigater.Navigate(codeLocation);
            }
            else
            {
                _disassemblyNavigater.Navigate(codeLocationInfo.Item1);
            }
        }
    }
}
