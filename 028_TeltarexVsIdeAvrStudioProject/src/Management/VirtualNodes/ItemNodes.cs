using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes.ItemNodes {
	/// <summary>
	/// A file the project depends on, listed under Dependencies.
	/// </summary>
	public class AvrDependencyItemNode : AvrVirtualFileNode {
		public AvrDependencyItemNode(ProjectNode root, string file)
			: base(root, file) {
		}
	}

	/// <summary>
	/// A build output file, listed under Output Files.
	/// </summary>
	public class AvrOutputFileItemNode : AvrVirtualFileNode {
		public AvrOutputFileItemNode(ProjectNode root, string file)
			: base(root, file) {
		}
	}
}

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes.Folders {
	/// <summary>
	/// A label of the program, listed under Labels.
	/// </summary>
	public class AvrLabelsItemNode : AvrVirtualFileNode {
		public AvrLabelsItemNode(ProjectNode root, string label)
			: base(root, label) {
		}
	}
}
