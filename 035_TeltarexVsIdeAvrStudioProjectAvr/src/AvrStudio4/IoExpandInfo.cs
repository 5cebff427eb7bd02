using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
	/// <summary>
	/// ItemList starts empty; Hide stays null until the parser sets it.
	/// </summary>
	public class IoExpandInfo {
		public IoExpandInfo() {
			ItemList = new List<string>();
		}
		/// <summary>
		/// Property Pages-general
		/// </summary>
		public List<string> ItemList { get; internal set; }
		/// <summary>
		/// Property Pages-general
		/// Available Values 0 and 1
		/// </summary>
		public string Hide { get; internal set; }
	}
}
