using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
	[ComVisible(true)]
	[CLSCompliant(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")] // base class has it
	public class AvrVirtualFolderNode : HierarchyNode {
		/// <summary>
		/// Base class for the virtual folders. Subclasses rebuild their children through
		/// RefreshChildren, and GetItemName supplies each item's display name.
		/// </summary>
		protected AvrVirtualFolderNode(ProjectNode root, string virtualNodeName)
			: base(root) {
			ProjectMgr = root;
			VirtualNodeName = virtualNodeName;
			ExcludeNodeFromScc = true;
		}
		public override string Url {
			get {
				return VirtualNodeName;
			}
		}
		public override string Caption {
			get { return VirtualNodeName; }
		}
		public override Guid ItemTypeGuid {
			get {
				return VSConstants.GUID_ItemType_VirtualFolder;
			}
		}
		public override int MenuCommandId {
			get { return 1050; }
		}
		public override object GetIconHandle(bool open) {
			return ProjectMgr.ImageHandler.GetIconHandle((open) ? (int)ProjectNode.ImageName.OpenFolder : (int)ProjectNode.ImageName.ExpandableFolder);
		}

		/// <summary>
		/// Returns an error HRESULT, so the folder cannot be excluded from the project.
		/// </summary>
		protected override int ExcludeFromProject() {
			// Note that object extensiblity is not supported since this is not an item. 
			// It is a special folder (Home directory/References/External Folder/etc.)
			return unchecked((int)0x80040100);
		}
		/// <summary>
		/// Sorts these folders together with the dependent virtual folders, not with ordinary
		/// folders.
		/// </summary>
		public override int SortPriority {
			get { return (int)DependentFileNodeSortPriority.DependentVirtualFolder; }
		}
		public override int SetEditLabel(string label) {
			// nothing we can do the rename will not be suppored so return right away
			return VSConstants.S_OK;
		}
		protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation) {
			// Can't delete a virtual item
			return false;
		}
		/// <summary>
		/// The base implementation only collapses the folder, and it ignores failure. Subclasses
		/// call it after they have updated their children.
		/// </summary>
		public virtual void RefreshChildren(object child) {
			try {
				Collapse();
			} catch (Exception) {
			}
		}
		public virtual string GetItemName(object info) {
			return string.Empty;
		}
		public override void RemoveChild(HierarchyNode node) {
			base.RemoveChild(node);
			// A removed file node is disposed, which ends its shell selection subscription.
			if (node is AvrVirtualFileNode) {
				node.Dispose();
			}
		}
		/// <summary>
		/// The automation object exposes the file children to DTE as project items.
		/// </summary>
		public override object GetAutomationObject() {
			return new OAVirtualFolderItem(ProjectMgr.GetAutomationObject() as OAProject, this);
		}
		public override string GetEditLabel() {
			//Do nothing
			return null;
		}
	}
}
