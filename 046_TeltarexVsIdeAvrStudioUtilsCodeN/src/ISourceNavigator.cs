/*
 * Contract for showing a source code location in an editor.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    public interface ISourceNavigator
    {
        void Navigate(CodeLocation codeLocation);
    }
}
