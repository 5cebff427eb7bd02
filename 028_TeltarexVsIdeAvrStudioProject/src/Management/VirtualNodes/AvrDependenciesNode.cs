/*
 * A "Dependencies" folder in the project tree that keeps its children in step with a list of
 * dependency data objects. Each add action becomes an AvrDependencyItemNode named after the data's
 * File and pointing at its AbsolutePath. Each remove action detaches an existing node.
 */
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes.ItemNodes;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Project;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	public class AvrDependenciesNode : AvrVirtualFolderNode {
		private const string NodeName = "Dependencies";
		public AvrDependenciesNode(ProjectNode root)
			: base(root, NodeName) {
		}

		/// <summary>
		/// Any argument that is not a list of dependency data is ignored, so nothing is added,
		/// removed or collapsed. After the changes, listeners are told the items changed, and the
		/// base call collapses the folder.
		/// </summary>
		public override void RefreshChildren(object child) {
			if (!(child is IList<DependenciesNavigationViewData>)) {
				return;
			}
			EnumerableExtensions.ForEach(VirtualNodeHelper.GetItemActions(child as IList<DependenciesNavigationViewData>, this),
				item => {
					if (item.Value == ItemAction.Add && item.Key is DependenciesNavigationViewData) {
						DependenciesNavigationViewData addItem = item.Key as DependenciesNavigationViewData;
						// Tag keeps the source data object, so later refreshes can tell which data
						// each child came from.
						AvrDependencyItemNode itemNode = new AvrDependencyItemNode(this.ProjectMgr, addItem.File) { Tag = addItem, FullFilePath = addItem.AbsolutePath };
						AddChild(itemNode);
					} else if (item.Value == ItemAction.Remove && item.Key is HierarchyNode) {
						RemoveChild(item.Key as AvrVirtualFileNode);
					}
				});
			OnInvalidateItems(this);
			base.RefreshChildren(child);
		}
		/// <summary>
		/// Returns an empty string for anything that is not dependency data.
		/// </summary>
		public override string GetItemName(object info) {
			if (info is DependenciesNavigationViewData) {
				return (info as DependenciesNavigationViewData).File;
			}
			return string.Empty;
		}
	}
}
