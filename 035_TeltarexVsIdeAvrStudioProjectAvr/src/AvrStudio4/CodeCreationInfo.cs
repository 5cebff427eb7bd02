namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
	/// <summary>
	/// All strings start as empty rather than null, so callers can read them for any project type.
	/// </summary>
	public class CodeCreationInfo {
		public CodeCreationInfo() {
			ObjectFile = string.Empty;
			EntryFile = string.Empty;
			SaveFolder = string.Empty;
		}
		/// <summary>
		/// Available for STK500 and Object File projects
		/// </summary>
		public string ObjectFile { get; internal set; }
		/// <summary>
		/// Available for GCC Project
		/// </summary>
		public string EntryFile { get; internal set; }
		public string SaveFolder { get; internal set; }
	}
}
