using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileInformation = Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4.FilesInformation;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
	/// <summary>
	/// This class helps to convert the AvrStudio4 Files information  to AvrStudio5 file informations. This class helps to convert
	/// and set up all the file settings in the project. Same files will be used in all Toolchain/Build settings.
	/// </summary>
	public class FilesConverter
	{
		private readonly FileInformation _filesinfo;
		internal FilesConverter(FileInformation filesinfo)
		{
			_filesinfo = filesinfo;
		}

		/// <summary>
		/// Converts the AvrStudio4 files to MST files information 
		/// </summary>
		/// <returns></returns>
		internal ProjectImporter.Core.ProjectConfig.AVRStudio5FileInformation Convert()
		{
			IEnumerable<string> fileNameInfo = _filesinfo.GetAllFiles();
			if (fileNameInfo == null)
			{
				// A null file list gives an empty source tree rather than an error.
				return new ProjectImporter.Core.ProjectConfig.AVRStudio5FileInformation(new SourceTree());
			}

			var newFilePathlist = new List<string>();
			// Null or empty entries are skipped.
			foreach (var file in fileNameInfo.Where(file => !string.IsNullOrEmpty(file)))
			{
				// Files outside the old project folder are re-based to the new project folder and
				// later become links; files inside stay relative to the old root.
				string newFilePath = IsOutsideProjectFolder(file, _filesinfo.RootPath) ? GetRelativePath(file, _filesinfo.RootPath, _filesinfo.Studio5ProjectFolder) : PackageUtilities.MakeRelative(_filesinfo.RootPath, file);
				newFilePathlist.Add(newFilePath);
			}
			var avrstudio5FileInformation = new ProjectImporter.Core.ProjectConfig.AVRStudio5FileInformation(ConstructSourceTree(_filesinfo.RootPath, newFilePathlist));

			if (!string.IsNullOrEmpty(_filesinfo.EntryFilePath))
			{
				// The entry file path is copied unchanged, without being re-based.
				avrstudio5FileInformation.EntryFileRelativePath = _filesinfo.EntryFilePath;
			}

			return avrstudio5FileInformation;
		}

		/// <summary>
		/// This method determines whether the given file is located outside given project folder.
		/// </summary>
		/// <param name="filePath">Relative or absolute file path. If this is absolute one then it should have same drive as projectFolderPath drive.</param>
		/// <param name="projectFolderPath">Full path of the folder in which project is hosted. </param>
		/// <exception cref="ArgumentNullException">filePath or projectFolderPath is null or empty.</exception>
		/// <returns>true if the given file is located outside project folder, otherwise false.</returns>
		public static bool IsOutsideProjectFolder(string filePath, string projectFolderPath)
		{
			string fullFilePath = Path.GetFullPath(Path.Combine(projectFolderPath, filePath));
			string relative = Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelative(projectFolderPath, fullFilePath);

			// A rooted result means no relative form existed, such as another drive; a leading
			// ".." means the file is above the folder.
			return Path.IsPathRooted(relative) || relative.StartsWith(@"..");
		}

		private static string GetRelativePath(string filePathRelativeToOldProjectPath, string oldProjectPath, string newProjectPath)
		{
			var filePathFull = Path.GetFullPath(Path.Combine(oldProjectPath, filePathRelativeToOldProjectPath));

			var relativePath = Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelative(newProjectPath, filePathFull);

			return relativePath;
		}

		/// <summary>
		/// Constructs SourceTree tree from the specified list of file paths.
		/// </summary>
		/// <param name="rootPath">Path of the directory that contains project folder.</param>
		/// <param name="fileInfo">List containing paths of files and folders. Each path shall be terminated with backslash for a folder and shall 
		/// not terminate with backslash for a file. Terminating backslash is case insensitive. </param>
		/// <returns>SourceTree object</returns>
		public static SourceTree ConstructSourceTree(string rootPath, IEnumerable<string> fileInfo)
		{
			// Sourcenode list.
			var sourceNodes = new List<SourceNode>();

			// Constructing folder node list. For a file to path we will first look for folder node from this collection
			// and add it as a child if it's its parent, otherwise create a folder node and add it.
			var folderPathNodeMap = new Dictionary<string, FolderNode>();

			foreach (string relativePath in fileInfo)
			{
				// The same test as IsOutsideProjectFolder: such paths become linked file nodes at
				// the top level, named by file name only.
				if (Path.IsPathRooted(relativePath) || relativePath.StartsWith(@".."))
				{
					sourceNodes.Add(new FileNode(Path.GetFileName(relativePath)) { IsLink = true, LinkPath = relativePath });
				}
				else
				{
					// Construct file node.
					var file = new FileNode(Path.Combine(rootPath, relativePath));

					// Construct folder node.
					FolderNode folder = GetFolderNode(Path.GetDirectoryName(relativePath), sourceNodes, folderPathNodeMap);
					// A file with no directory part is added at the top level.
					if (folder != null)
					{
						folder.AddChild(file);
					}
					else
					{
						sourceNodes.Add(file);
					}
				}
			}

			// Construct source tree object.
			return new SourceTree(sourceNodes);
		}

		/// <summary>
		/// Builds missing ancestor folders recursively from the top down, so a parent always exists
		/// before its child is attached. Example: "a\b" first ensures "a", then adds "b" under it.
		/// </summary>
		private static FolderNode GetFolderNode(string folderPath, List<SourceNode> sourceNodes, Dictionary<string, FolderNode> folderPathNodeMap)
		{
			if (string.IsNullOrEmpty(folderPath))
				return null;

			string parentFolderPath = Path.GetDirectoryName(folderPath);
			bool create = false;
			if (string.IsNullOrEmpty(parentFolderPath))
			{
				FolderNode topLevelFolder = FindOrCreateFolderNode(folderPath, folderPathNodeMap, out create);
				if (create)
				{
					sourceNodes.Add(topLevelFolder);
				}

				return topLevelFolder;
			}

			FolderNode parentFolder = GetFolderNode(parentFolderPath, sourceNodes, folderPathNodeMap);
			FolderNode folder = FindOrCreateFolderNode(folderPath, folderPathNodeMap, out create);
			if (create)
			{
				// Only a newly created folder is attached, so a folder reached by several files is
				// added to its parent once.
				parentFolder.AddChild(folder);
			}

			return folder;
		}

		private static FolderNode FindOrCreateFolderNode(string folderPath, Dictionary<string, FolderNode> folderPathNodeMap, out bool create)
		{
			FolderNode existingNode;

			// Lookup is by exact string, so "Src" and "src" become separate folders.
			if (folderPathNodeMap.TryGetValue(folderPath, out existingNode))
			{
				create = false;
				return existingNode;
			}

			var folderNode = new FolderNode(folderPath, Enumerable.Empty<SourceNode>());
			folderPathNodeMap[folderPath] = folderNode;
			create = true;

			return folderNode;
		}
	}
}
