/*
 * A "Labels" folder in the project tree that mirrors a list of label data objects as
 * AvrLabelsItemNode children named by their Label. It replaces the inherited AddChild with its own
 * insertion: the node's ID is checked against the project's item map, and the node is then placed
 * into the sibling chain in an order set by ProjectMgr.CompareNodes.
 */
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes.Folders;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	public class AvrLabelsNode : AvrVirtualFolderNode {
		private const string NodeName = "Labels";

		/// <summary>
		/// Settable holder for a text line marker; no code shown here reads or writes it.
		/// </summary>
		public IVsTextLineMarker LineMarker {
			get;
			set;
		}

		public AvrLabelsNode(ProjectNode root)
			: base(root, NodeName) {
		}

		/// <summary>
		/// Ignores any argument that is not a list of label data. Otherwise it applies the add and
		/// remove actions, raises item invalidation, and then collapses the folder through the base
		/// call.
		/// </summary>
		public override void RefreshChildren(object child) {
			if (!(child is IList<LabelsNavigationViewData>)) {
				return;
			}
			EnumerableExtensions.ForEach(VirtualNodeHelper.GetItemActions(child as IList<LabelsNavigationViewData>, this),
				item => {
					if (item.Value == ItemAction.Add && item.Key is LabelsNavigationViewData) {
						LabelsNavigationViewData addItem = item.Key as LabelsNavigationViewData;
						AvrLabelsItemNode itemNode = new AvrLabelsItemNode(ProjectMgr, addItem.Label) { Tag = addItem, FullFilePath = addItem.AbsolutePath };
						AddChild(itemNode);
					} else if (item.Value == ItemAction.Remove && item.Key is HierarchyNode) {
						RemoveChild(item.Key as HierarchyNode);
					}
				});
			OnInvalidateItems(this);
			base.RefreshChildren(child);
		}
		public override string GetItemName(object info) {
			if (info is LabelsNavigationViewData) {
				return (info as LabelsNavigationViewData).Label;
			}
			return string.Empty;
		}
		/// <summary>
		/// Null is rejected before any list or map is touched.
		/// </summary>
		public override void AddChild(HierarchyNode node) {
			if (node == null) {
				throw new ArgumentNullException("node");
			}

			// If the map slot for this ID holds a different object, the add can only go ahead when
			// the slot is empty and the ID is within the map's count. In that case the vacant slot
			// is filled; otherwise the call throws.
			object nodeById = ProjectMgr.ItemIdMap[node.ID];
			if (!object.ReferenceEquals(node, nodeById as HierarchyNode)) {
				if (nodeById == null && node.ID <= (uint)((ulong)ProjectMgr.ItemIdMap.Count)) {
					// We are trying to add a node to the tree that was removed
					// from the project at one point in time.
					ProjectMgr.ItemIdMap.SetAt(node.ID, this);
				} else {
					// The map is full and all the indexes are used.
					throw new InvalidOperationException();
				}
			}

			// Walks the children and stops at the first child n where CompareNodes(node, n) > 0;
			// the node then goes right after the last child passed. For children A, B, C where
			// node compares greater only against B and C, it lands between A and B. If it compares
			// greater against A, last stays null and the node becomes the first child.
			HierarchyNode last = null;
			for (HierarchyNode n = FirstChild; n != null; n = n.NextSibling) {
				if (ProjectMgr.CompareNodes(node, n) > 0) {
					break;
				}
				last = n;
			}
			if (last != null) {
				node.NextSibling = last.NextSibling;
				last.NextSibling = node;
				// Appending after the current tail has to move LastChild, or later appends would
				// link from the old tail.
				if (last == LastChild) {
					LastChild = node;
				}
			} else {
				// An empty list makes the node both first and last child.
				if (LastChild == null) {
					LastChild = node;
				}
				node.NextSibling = FirstChild;
				FirstChild = node;
			}

			node.Parent = this;
		}
	}
}
