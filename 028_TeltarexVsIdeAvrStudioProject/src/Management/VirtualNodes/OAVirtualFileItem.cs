/*
 * Automation wrapper for a virtual file node. Opening it ignores the requested view kind and goes
 * through the node's NavigateDocument.
 */
using EnvDTE;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using System;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	public class OAVirtualFileItem : OAProjectItem<AvrVirtualFileNode> {
		public OAVirtualFileItem(OAProject project, AvrVirtualFileNode node)
			: base(project, node) {
		}
		public override Window Open(string viewKind) {
			// Throws when the node is gone, or its project is closed or not sited.
			if (Node == null || Node.ProjectMgr == null || Node.ProjectMgr.IsClosed || Node.ProjectMgr.Site == null) {
				throw new InvalidOperationException();
			}
			return Node.NavigateDocument();
		}
	}
}
