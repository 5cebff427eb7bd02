/*
 * Groups a project's source, header and other file lists with the root, entry-file and new-project
 * paths needed to place them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
    public class FilesInformation {
		public FilesInformation() {
            SourceFileList = new List<string>();
			HeaderFileList = new List<string>();
			OtherFileList = new List<string>();
		}
		public List<string> SourceFileList { get; internal set; }
		public List<string> HeaderFileList { get; internal set; }
		public List<string> OtherFileList { get; internal set; }

		/// <summary>
		/// Yields headers first, then sources; OtherFileList is left out and duplicates are kept.
		/// </summary>
		public IEnumerable<string> GetAllFiles() {
			return HeaderFileList.Concat(SourceFileList);
		}

        /// <summary>
        /// this path is relative to 
        /// project root folder
        /// </summary>
        public string EntryFilePath { get; set; }
        public string RootPath { get; set; }
        public string Studio5ProjectFolder { get; set; }
	}
}
