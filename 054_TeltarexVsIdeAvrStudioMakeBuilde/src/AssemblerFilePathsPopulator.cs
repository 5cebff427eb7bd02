/*
 * Routes an assembly source file's paths into the make file properties: the source goes to the
 * assembly file list, its folder pair to the assembly folder list, the dependency file to the
 * shared dependency list, and the object file through the base class default.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	public class AssemblerFilePathsPopulator : FilePathsPopulator
	{
		public AssemblerFilePathsPopulator(string sourceFilePath, string pathRelativeToProjectFile,
			string outputFileExtension)
			: base(sourceFilePath, pathRelativeToProjectFile, outputFileExtension)
		{
		}

		[DebuggerStepThrough]
		protected override void AddSourceFile(string sourceFilePath)
		{
			MakeFileProperties.AddAssemblyFilePath(sourceFilePath);
		}

		[DebuggerStepThrough]
		protected override IList<FolderPair> GetSourceFolderCollection()
		{
			return MakeFileProperties.SourceAssemblyFolderPaths;
		}

		[DebuggerStepThrough]
		protected override void AddDepFile(string depFilePath)
		{
			MakeFileProperties.AddDepFilePath(depFilePath);
		}

	}
}
