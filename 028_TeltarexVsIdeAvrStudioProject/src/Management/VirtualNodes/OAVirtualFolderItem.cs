/*
 * Automation wrapper returned by the virtual folder node. Its ProjectItems are built from the
 * folder's direct file-node children.
 */
using EnvDTE;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	[ComVisible(true)]
	[CLSCompliant(false)]
	public class OAVirtualFolderItem : OAProjectItem<AvrVirtualFolderNode> {
		public OAVirtualFolderItem(OAProject project, AvrVirtualFolderNode node)
			: base(project, node) {
		}
		public override ProjectItems ProjectItems {
			get {
				// A new collection is built on every read, so it is a snapshot of the children at
				// that moment.
				return new OANavigableProjectItems(Project, GetListOfProjectItems(), this.Node);
			}
		}
		private List<ProjectItem> GetListOfProjectItems() {
			List<ProjectItem> list = new List<ProjectItem>();
			// Only direct children that are AvrVirtualFileNode are wrapped; any other child type
			// is skipped.
			for (HierarchyNode child = this.Node.FirstChild; child != null; child = child.NextSibling) {
				AvrVirtualFileNode fnode = child as AvrVirtualFileNode;
				if (fnode != null)
					list.Add(new OAVirtualFileItem(this.Project, fnode));
			}
			return list;
		}
	}
}
