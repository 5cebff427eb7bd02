using ProjectImport.Core.Logging;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace ProjectImporter.Core.ProjectConfig
{
    /// <summary>
    /// The source tree is fixed at construction; EntryFileRelativePath starts null and can be set
    /// at any time.
    /// </summary>
    public class AVRStudio5FileInformation
    {
        private SourceTree sourceTree;

        /// <summary>
        /// Represents the source tree
        /// </summary>
        public SourceTree SourceTree
        {
            get { return sourceTree; }
        }

        /// <summary>
        /// Constructor to create the object
        /// </summary>
        /// <param name="sourceTree"></param>
        public AVRStudio5FileInformation(SourceTree sourceTree)
        {
            this.sourceTree = sourceTree;
        }

        /// <summary>
        /// Represents the entry value for the file
        /// </summary>
        public string EntryFileRelativePath { get; set; }
    }
}
