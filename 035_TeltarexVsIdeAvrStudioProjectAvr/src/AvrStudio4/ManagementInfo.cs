/*
 * Holds the management section of an AVR Studio 4 project. Every field starts as an empty string,
 * so readers such as the usage log see empty text rather than null until a parser sets a value.
 */
namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
	public class ManagementInfo {

		public ManagementInfo() {
			ProjectName = string.Empty;
			Created = string.Empty;
			LastEdit = string.Empty;
			Icon = string.Empty;
			ProjectType = string.Empty;
			Version = string.Empty;
			Build = string.Empty;
			ProjectTypeName = string.Empty;
		}
		public string ProjectName { get; internal set; }
		public string Created { get; internal set; }
		public string LastEdit { get; internal set; }
		public string Icon { get; internal set; }
		/// <summary>
		/// Possible Values  1,2,3 and 4
		/// </summary>
		public string ProjectType { get; internal set; }
		public string Version { get; internal set; }
		/// <summary>
		/// The usage metric sends Build with its spaces removed.
		/// </summary>
		public string Build { get; internal set; }
		/// <summary>
		/// Extracted from ProjectType.
		/// Possible Values STK500ExeProjectFactory,
		///ObjectFile or AVRGCCProjectFactory
		/// </summary>
		public string ProjectTypeName { get; internal set; }
	}
}
