/*
 * Source navigation that hands the location to CodeEditorHelper, which opens the file, selects the
 * span and marks its line.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    class SourceNavigater : ISourceNavigator
    {

        public void Navigate(CodeLocation codeLocation)
        {
            CodeEditorHelper.NavigateToDocument(codeLocation);
        }

    }
}
