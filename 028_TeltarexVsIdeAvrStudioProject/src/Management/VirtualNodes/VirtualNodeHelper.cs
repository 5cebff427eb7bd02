using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	/// <summary>
	/// Compares a virtual folder's children with a new item list by name: children whose name is no
	/// longer listed are removed, listed items without a child are added.
	/// </summary>
	public static class VirtualNodeHelper {
		public static IEnumerable<KeyValuePair<object, ItemAction>> GetItemActions<T>(IList<T> items, AvrVirtualFolderNode folder) {
			var names = new HashSet<string>(items.Select(item => folder.GetItemName(item)));
			var existing = new HashSet<string>();
			var actions = new List<KeyValuePair<object, ItemAction>>();
			for (HierarchyNode n = folder.FirstChild; n != null; n = n.NextSibling) {
				existing.Add(n.Caption);
				if (!names.Contains(n.Caption)) {
					actions.Add(new KeyValuePair<object, ItemAction>(n, ItemAction.Remove));
				}
			}
			foreach (T item in items) {
				if (!existing.Contains(folder.GetItemName(item))) {
					actions.Add(new KeyValuePair<object, ItemAction>(item, ItemAction.Add));
				}
			}
			return actions;
		}
	}
}
