/*
 * Routes a C source file's paths into the make file properties: the source into the C file list,
 * its folder pair into the C folder list, and the object and dependency files into the shared
 * object and dependency lists.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	public class CFilePathsPopulator : FilePathsPopulator
	{
		public CFilePathsPopulator(string sourceFilePath, string pathRelativeToProjectFile,
			string outputFileExtension)
			: base(sourceFilePath, pathRelativeToProjectFile, outputFileExtension)
		{
		}

		[DebuggerStepThrough]
		protected override void AddSourceFile(string sourceFilePath)
		{
			MakeFileProperties.AddCFilePath(sourceFilePath);
		}

		[DebuggerStepThrough]
		protected override IList<FolderPair> GetSourceFolderCollection()
		{
			return MakeFileProperties.SourceCFileFolderPaths;
		}

		[DebuggerStepThrough]
		protected override void AddObjectFile(string objFilePath)
		{
			// Registers the object path the same way the base class default does.
			MakeFileProperties.AddObjFilePath(objFilePath);
		}

		[DebuggerStepThrough]
		protected override void AddDepFile(string depFilePath)
		{
			MakeFileProperties.AddDepFilePath(depFilePath);
		}
	}
}
