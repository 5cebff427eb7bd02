using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    public class LinkerFilePathsPopulator : FilePathsPopulator
    {

        #region Constructor
        /// <summary>
        /// Initializes an instance of LinkerFilePathsPopulator.
        /// </summary>
        /// <param name="sourceFilePath">The absolute file path of the input file</param>
        /// <param name="pathRelativeToProjectFile">The relative file path of the input file w.r.t to the absolute path of the project file</param>
        /// <param name="outputFileExtension">The file extension of the output file</param>
        public LinkerFilePathsPopulator(String sourceFilePath, String pathRelativeToProjectFile, String outputFileExtension)
            : base(sourceFilePath, pathRelativeToProjectFile, outputFileExtension)
        {
        }
        #endregion

        /// <summary>
        /// Linker inputs are recorded as linker file paths in MakeFileProperties rather than as
        /// compiled sources.
        /// </summary>
        protected override void AddSourceFile(string sourceFilePath)
        {
            MakeFileProperties.AddLinkerFilePath(sourceFilePath);
        }

        /// <summary>
        /// Returns a new empty list each call, so linker inputs add no source folders to the
        /// generated makefile.
        /// </summary>
        protected override IList<FolderPair> GetSourceFolderCollection()
        {
            return new List<FolderPair>();
        }

		protected override void AddObjectFile(string objFilePath)
        {
        }
    }

}
