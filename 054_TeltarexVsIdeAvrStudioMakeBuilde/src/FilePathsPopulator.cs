/*
 * Turns one source file into the make file entries a build needs: the source path, its object and
 * dependency outputs, and a source-to-object folder pair. Populate is the single entry point. It
 * stores the target MakeFileProperties first and then calls the overridable Add and folder hooks,
 * which subclasses direct to language-specific lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	/// <summary>
	/// Populates the file paths required for the make file from source files details.
	/// </summary>
	public abstract class FilePathsPopulator
	{
		private string _sourceFilePath;
		private readonly string _pathRelativeToProjectFile;
		private readonly string _outputFileExtension;
		protected MakeFileProperties MakeFileProperties;

		protected abstract void AddSourceFile(string sourceFilePath);

		protected abstract IList<FolderPair> GetSourceFolderCollection();

		protected FilePathsPopulator(string sourceFilePath, string pathRelativeToProjectFile, string outputFileExtension)
		{
			_sourceFilePath = sourceFilePath;
			_pathRelativeToProjectFile = pathRelativeToProjectFile;
			_outputFileExtension = outputFileExtension;
		}

		[DebuggerStepThrough]
		public void Populate(MakeFileProperties properties)
		{
			MakeFileProperties = properties;

			// Example: with the source and project-relative paths both "src\main.c" and output
			// extension ".o", this yields source "..\src\main.c", object "src\main.o" and
			// dependency "src\main.d" before escaping. Rooted source paths are kept without the
			// ".." prefix.
			string sourceRelative = Path.IsPathRooted(_sourceFilePath) ? _sourceFilePath : Path.Combine("..", _sourceFilePath);
			string sourceFolderRelative = Path.GetDirectoryName(_sourceFilePath);
			string objFolderRelative = Path.GetDirectoryName(_pathRelativeToProjectFile);
			sourceRelative = EscapePath(sourceRelative);
			sourceFolderRelative = EscapePath(sourceFolderRelative);
			_sourceFilePath = EscapePath(_sourceFilePath);
			AddSourceFile(sourceRelative);
			AddObjectFile(EscapePath(Path.ChangeExtension(_pathRelativeToProjectFile, _outputFileExtension)));
			AddDepFile(EscapePath(Path.ChangeExtension(_pathRelativeToProjectFile, ".d")));

			IList<FolderPair> folderCollection = GetSourceFolderCollection();
			FolderPair folderPair = new FolderPair
			{
				SourceFolderPath = sourceFolderRelative,
				ObjFolderPath = objFolderRelative
			};

			// Adds the folder pair only if the list does not already contain an equal one. The
			// object folder in the pair is left unescaped.
			if (!folderCollection.Contains(folderPair))
			{
				folderCollection.Add(folderPair);
			}
		}

		[DebuggerStepThrough]
		protected virtual void AddObjectFile(string objFilePath)
		{
			MakeFileProperties.AddObjFilePath(objFilePath);
		}

		[DebuggerStepThrough]
		protected virtual void AddDepFile(string depFilePath)
		{
			//Do nothing    
		}

		[DebuggerStepThrough]
		private static string EscapePath(string projectFolder)
		{
			MakeFileUtils.AdjustDirSeperatorAndEscapeSpace(ref projectFolder);
			return projectFolder;
		}
	}
}
