/*
 * Defines the tree nodes shown for files and folders that are under the project folder but are not
 * project members. Both store a path relative to the project folder, report themselves as
 * non-member items, and enable the Include In Project command. When a node is included, it returns
 * a real member node that the project node builds from the same relative path. The folder variant
 * also limits its command state, so it reports most other commands as unsupported.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management {
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Project;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms.Design;
	using MSBuild = Microsoft.Build.Evaluation;
    using VSConstants = Microsoft.VisualStudio.VSConstants;
    using Microsoft.VisualStudio.TextManager.Interop;
	using IServiceProvider			= System.IServiceProvider;
	using ErrorHandler				= Microsoft.VisualStudio.ErrorHandler;
    using Microsoft.VisualStudio.Shell.Interop;
    using ImageListHelper = Microsoft.VisualStudio.Project.ImageListHelper;
	using VsCommands2K				= Microsoft.VisualStudio.VSConstants.VSStd2KCmdID;
	using VsMenus				= Microsoft.VisualStudio.Project.VsMenus;
	//using OleMenus			        = Microsoft.VisualStudio.Shell.Interop.OLEMenuItems;
	using OleConstants		        = Microsoft.VisualStudio.OLE.Interop.Constants;
    using VsShellUtilities                  = Microsoft.VisualStudio.Shell.VsShellUtilities;
    using Microsoft.VisualStudio.Shell;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    
    [CLSCompliant(false), ComVisible(true)]
    public class AvrNonMemberFileNode : HierarchyNode {
        private string relativePath;

        public AvrNonMemberFileNode(ProjectNode root, string relativePath)
            : base(root) {
            this.relativePath = relativePath;
        }

        public override string Url
        {
            get
            {
                // Path.Combine joins the project folder and the stored path: with project folder
                // C:\p and relativePath src\a.c, the URL is C:\p\src\a.c. A rooted relativePath is
                // returned unchanged.
                return Path.Combine(this.ProjectMgr.ProjectFolder, this.relativePath);
            }
        }

        public override string Caption
        {
            get
            {
                // Only the last path segment is shown, so src\a.c appears as a.c.
                return Path.GetFileName(this.relativePath);
            }
        }

        public override Guid ItemTypeGuid
        {
            get
            {
                return VSConstants.GUID_ItemType_PhysicalFile;
            }
        }

        public override int MenuCommandId
        {
            get
            {
                return VsMenus.IDM_VS_CTXT_ITEMNODE;
            }
        }

        /// <summary>
        /// Only INCLUDEINPROJECT in the standard 2K command set is answered here, as supported and
        /// enabled; every other command keeps the base behaviour.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result) {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K) {
                switch ((VsCommands2K)cmd) {
                    case VsCommands2K.INCLUDEINPROJECT:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                    default:
                        return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
                }
            }
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        public override object GetProperty(int propId) {
            // Returns true for the non-member property; every other property id goes to the base
            // node.
            if (propId == (int)__VSHPROPID.VSHPROPID_IsNonMemberItem)
                return true;

            return base.GetProperty(propId);
        }

        public override int ImageIndex {
            get {
                return (int)ProjectNode.ImageName.NonMemberItem;
            }
        }

        public override bool IsNonMemberItem {
            get { return true; }
        }

        /// <summary>
        /// Returns a new member file node for the same relative path, created by the project node.
        /// </summary>
        protected override HierarchyNode CreateNodeToBeIncluded() {
            return ProjectMgr.CreateFileNode(relativePath);
        }
    }

    [CLSCompliant(false), ComVisible(true)]
    public class AvrNonMemberFolderNode : Microsoft.VisualStudio.Project.FolderNode {
        private string relativePath;

        public AvrNonMemberFolderNode(ProjectNode root, string relativePath)
            : base(root, relativePath, null) {
            this.relativePath = relativePath;
            this.IsExpanded = false;
        }

        public override object GetProperty(int propId) {
            if (propId == (int)__VSHPROPID.VSHPROPID_IsNonMemberItem)
                return true;

            return base.GetProperty(propId);
        }

        public override bool IsNonMemberItem {
            get { return true; }
        }

        public override object GetIconHandle(bool open) {
            // Uses the non-member folder images from the project's image handler, picking the open
            // image when open is true.
            return this.ProjectMgr.ImageHandler.GetIconHandle(open ? (int)ProjectNode.ImageName.OpenNonmemberitemfolder : (int)ProjectNode.ImageName.Nonmemberitemfolder);
        }

		protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
		{
			if (cmdGroup == VsMenus.guidStandardCommandSet2K)
			{
				switch ((VsCommands2K)cmd)
				{
					case VsCommands2K.INCLUDEINPROJECT:
						result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
						return VSConstants.S_OK;
					case (VsCommands2K)VSConstants.VSStd97CmdID.NewFolder:
						return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
				}
			}
			// Commands outside the 2K set, and 2K commands other than the two cases above, return
			// OLECMDERR_E_NOTSUPPORTED without consulting the base class.
			return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
		}

		protected override QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
		{
			// handled is set to true for every command, so the answer below is final:
			// include-in-project is supported and enabled, and every other command is reported as
			// not supported.
			handled = true;
			if (cmdGroup == VsMenus.guidStandardCommandSet2K && (VsCommands2K)cmd == VsCommands2K.INCLUDEINPROJECT)
			{
				return QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
			}
			else
				return QueryStatusResult.NOTSUPPORTED;

		}
        protected override HierarchyNode CreateNodeToBeIncluded() {
            // Returns a new member folder node for the same relative path, created by the project
            // node.
            return ProjectMgr.CreateFolderNode(relativePath);
        }
    }
}
