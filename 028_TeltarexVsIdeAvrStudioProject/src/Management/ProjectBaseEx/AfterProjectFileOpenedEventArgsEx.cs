/*
 * Adds the opened project's file name to the base event arguments, so a project node can tell
 * whether the open event concerns its own file.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using Microsoft.VisualStudio.Project;

    public class AfterProjectFileOpenedEventArgsEx : AfterProjectFileOpenedEventArgs
    {
        public string ProjectFileName { get; private set; }

        internal AfterProjectFileOpenedEventArgsEx(bool added, string projectFileName)
            : base(added)
        {
            this.ProjectFileName = projectFileName;
        }
    }
}
