/*
 * An "Output Files" folder in the project tree that mirrors a list of output data objects as
 * AvrOutputFileItemNode children. Each child is named by the data's File and opens its
 * AbsolutePath. Refreshing applies add and remove actions, raises item invalidation and collapses
 * the folder.
 */
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes.ItemNodes;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Project;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	public class AvrOutputsNode : AvrVirtualFolderNode {
		private const string NodeName = "Output Files";
		public AvrOutputsNode(ProjectNode root)
			: base(root, NodeName) {
			// The base constructor already assigns ProjectMgr from root; this sets it again to the
			// same value.
			ProjectMgr = root;
		}

		/// <summary>
		/// Does nothing, not even a collapse, when the argument is not a list of output data.
		/// </summary>
		public override void RefreshChildren(object child) {
			if (!(child is IList<OutputNavigationViewData>)) {
				return;
			}
			EnumerableExtensions.ForEach(VirtualNodeHelper.GetItemActions(child as IList<OutputNavigationViewData>, this),
				item => {
					if (item.Value == ItemAction.Add && item.Key is OutputNavigationViewData) {
						OutputNavigationViewData addItem = item.Key as OutputNavigationViewData;
						AvrOutputFileItemNode itemNode = new AvrOutputFileItemNode(ProjectMgr, addItem.File) { Tag = addItem, FullFilePath = addItem.AbsolutePath };
						AddChild(itemNode);
					} else if (item.Value == ItemAction.Remove && item.Key is HierarchyNode) {
						RemoveChild(item.Key as HierarchyNode);
					}
				});
			OnInvalidateItems(this);
			base.RefreshChildren(child);
		}
		/// <summary>
		/// Non-output data yields an empty name.
		/// </summary>
		public override string GetItemName(object info) {
			if (info is OutputNavigationViewData) {
				return (info as OutputNavigationViewData).File;
			}
			return string.Empty;
		}
	}
}
