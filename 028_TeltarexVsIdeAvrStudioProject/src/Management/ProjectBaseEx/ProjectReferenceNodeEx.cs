/*
 * Project reference node that hides the AddNewProjectCommandId command and clears reference
 * metadata before removal.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using System;
    using System.Runtime.InteropServices;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell.Interop;

    [ComVisible(true)]
    [CLSCompliant(false)]
    public class ProjectReferenceNodeEx : ProjectReferenceNode
    {
        private const uint AddNewProjectCommandId = 1119;

        public ProjectReferenceNodeEx(ProjectNode root, ProjectElement element) : base(root, element)
        {
        }

        public ProjectReferenceNodeEx(ProjectNode root, string referencedProjectName, string projectPath, string projectReference) : base(root, referencedProjectName, projectPath, projectReference)
        {
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            // For that command in the standard 2K command set, the result gets SUPPORTED and
            // INVISIBLE, so the node claims the command but doesn't show it; every other command
            // goes to the base.
            if ((cmdGroup == VsMenus.guidStandardCommandSet2K) && (cmd == AddNewProjectCommandId))
            {
                result = result | QueryStatusResult.INVISIBLE | QueryStatusResult.SUPPORTED;
                return VSConstants.S_OK;
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        public override void Remove(bool removeFromStorage)
        {
            // Nothing happens without a project manager or when CanRemoveReference is false.
            if (this.ProjectMgr == null || !CanRemoveReference)
            {
                return;
            }

            // The Name, Project and Private metadata are set to null on the item before the base
            // removal runs.
            ItemNode.SetMetadata(ProjectFileConstants.Name, null);
            ItemNode.SetMetadata(ProjectFileConstants.Project, null);
            ItemNode.SetMetadata(ProjectFileConstants.Private, null);

            base.Remove(removeFromStorage);
        }
    }
}
