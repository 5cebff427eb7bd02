/*
 * Takes each preprocessing-assembly source file the base populator handles and stores it in a
 * MakeFileProperties instance. The source path goes into its preprocessing-assembly list, folder
 * pairs into the matching folder list, and dependency paths into the dependency list.
 */
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    public class PreprocessingAssemblerFilePathsPopulator : FilePathsPopulator
    {
        public PreprocessingAssemblerFilePathsPopulator(string sourceFilePath, string pathRelativeToProjectFile, string outputFileExtension)
            : base(sourceFilePath, pathRelativeToProjectFile, outputFileExtension)
        {
        }

        protected override void AddSourceFile(string sourceFilePath)
        {
            MakeFileProperties.AddPreprocessingAssemblyFilePath(sourceFilePath);
        }

        protected override IList<FolderPair> GetSourceFolderCollection()
        {
            // Returns the live list held by MakeFileProperties, so pairs added to it go straight
            // into the properties object.
            return this.MakeFileProperties.SourcePreprocessingAssemblyFolderPaths;
        }

        protected override void AddDepFile(string depFilePath)
        {
            // Appends to the single dependency list that DepFilePaths and DepFilePathsAsArgs
            // render.
            this.MakeFileProperties.AddDepFilePath(depFilePath);
        }
    }
}
