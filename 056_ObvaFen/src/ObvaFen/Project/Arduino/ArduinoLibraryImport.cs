/*
 * Imports Arduino libraries into the active project. It loads the library list from the IDE path,
 * matches the caller's name and path pairs against that list, and copies each match into the
 * project's include and src library folders. A library already in the project is not copied at
 * first; it is collected into a duplicates dialog. After the user confirms that dialog, each
 * chosen library is optionally backed up, then removed and copied again. The active project is
 * looked up through DTE each time it is used.
 */
using Arduino.IDE.Library;
using ObvaFen.Project.Arduino.ProjectImport;
using ObvaFen.Services;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace ObvaFen.Project.Arduino
{
	/// <summary>
	/// Logic part for arduino library import.
	/// </summary>
	public class ArduinoLibraryImport : IArduinoLibraryImport
	{
		/// <summary>
		/// Automation name.
		/// </summary>
		public const string AutomationName = "Arduino.ArduinoLibraryImportContext";

		/// <summary>
		/// Explicit IDE path; while null or empty, ArduinoIDEPath falls back to the project
		/// property on every read.
		/// </summary>
		private string idePath = null;

		/// <summary>
		/// Holds the last list loaded by LoadArduinoLibraries; it starts empty and keeps its
		/// previous value when a load fails.
		/// </summary>
		private IEnumerable<ArduinoLibrary> libraryInfoList = new List<ArduinoLibrary>();

		/// <summary>
		/// Constructor
		/// </summary>
		public ArduinoLibraryImport()
		{
			// The getter already falls back to the default, so this branch is entered only when
			// the project property is empty as well.
			if (string.IsNullOrEmpty(ArduinoIDEPath))
			{
				ArduinoIDEPath = ArduinoIDEDefaultPath;
			}
			LoadArduinoLibraries();
		}

		/// <summary>
		/// Get/Set Library info List to Import
		/// </summary>
		public IList ArduinoLibrariesToImport
		{
			get; set;
		}
		/// <summary>
		/// Get/Set Arduino IDE path
		/// </summary>
		public string ArduinoIDEPath
		{
			get
			{
				// An unset path is never cached, so the project's ArduinoIdeDir is read anew on
				// each access.
				if (string.IsNullOrEmpty(idePath))
				{
					return ArduinoIDEDefaultPath;
				}

				return idePath;
			}
			set { idePath = value; }
		}

		/// <summary>
		/// Get Arduino IDE default path
		/// </summary>
		public string ArduinoIDEDefaultPath
		{
			get
			{
				// The setting is read only when the active project's automation object implements
				// IProjectHandle; any other project yields an empty path.
				var project = GetActiveProject().Object as IProjectHandle;
				string result = string.Empty;

				if (project != null)
				{
					result = project.GetProperty("ArduinoIdeDir");
					return result;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Adds the select libraries to the current project.
		/// </summary>
		/// <param name="selectedLibraries">List of libraries to be added</param>
		public void AddLibrariesToProject(List<KeyValuePair<string, string>> selectedLibraries)
		{
			// Invoke runs AddLibraries synchronously on the application's UI thread, where the
			// modal dialog can be shown, and rethrows its exceptions to this caller; with no
			// dispatcher nothing is added.
			Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
			if (dispatcher != null)
			{
				dispatcher.Invoke(() =>
				{
					AddLibraries(selectedLibraries);
				});
			}
		}

		/// <summary>
		/// Adds the select libraries to the current project.
		/// </summary>
		/// <param name="selectedLibraries">List of libraries to be added</param>
		public void AddLibraries(List<KeyValuePair<string, string>> selectedLibraries)
		{
			// With the IDE's UI suppressed, the dialog below is never shown, so detected
			// duplicates are neither copied nor replaced.
			bool isSuppressUI = false;
			DTE dte = ATServiceProvider.GetServiceProvider().GetService(typeof(SDTE)) as DTE;
			if (dte != null)
			{
				isSuppressUI = dte.SuppressUI;
			}

			string libraryToAdd = "";
			try
			{
				// Refreshes libraryInfoList first; if that load fails the previous list is used,
				// and an empty list matches nothing.
				LoadArduinoLibraries();

				ArduinoLibraryImportDuplicates duplicatesWindow = new ArduinoLibraryImportDuplicates();
				IProjectHandle projecthandle = GetActiveProject().Object as IProjectHandle;

				Boolean duplicateExists = false;
				// A selection matches only when both its name and its path equal those of a loaded
				// library, and only the first such library is used; unmatched pairs are skipped
				// without error.
				foreach (KeyValuePair<string, string> kvp in selectedLibraries)
				{
					foreach (ArduinoLibrary library in libraryInfoList)
					{
						if (kvp.Key == library.Name && kvp.Value == library.Path)
						{
							libraryToAdd = library.Name;
							// duplicateExists accumulates over all selections, while this
							// per-library result decides whether the library is copied now or
							// deferred to the dialog.
							Boolean duplicateExistsToIterationLibrary = CheckForDuplicates(projecthandle, library);
							duplicateExists |= duplicateExistsToIterationLibrary;
							if (duplicateExistsToIterationLibrary)
							{
								duplicatesWindow.setDuplicates(library);
								break;
							}
							CopyFiles(projecthandle, library);
							break;
						}
					}
				}

				//  Show duplicate window
				if (duplicateExists && !isSuppressUI)
				{
					duplicatesWindow.ShowModal();
					// Only the Replace button clears this; Cancel or closing the window leaves it set.
					if (!duplicatesWindow.isWindowCancelled)
					{
						Boolean isBackupChecked = duplicatesWindow.isBackupFilesChecked;
						// For each row still ticked, the backup comes before removal, and removal
						// comes before the new copy, so files that exist only in the old copy do
						// not survive.
						foreach (ArduinoLibrary library in duplicatesWindow.SelectedItems)
						{
							if (isBackupChecked)
							{
								// One folder per library and run, named with dots instead of
								// colons so it is a valid folder name; runs in different seconds
								// never share a folder.
								string backupFolder = Path.Combine(projecthandle.ProjectFolder, "ArduinoLibraryBackup", library.Name, DateTime.Now.ToString("MM.dd.yyyy HH.mm.ss"));
								//  BackupFiles = true, backup existing library files to the backup location
								BackupLibrary(library, backupFolder);
							}
							RemoveLibrary(projecthandle, library.Name);
							CopyFiles(projecthandle, library);
						}
					}
				}

			}
			catch (Exception e)
			{
				// Every failure is rethrown as a plain Exception carrying the last matched library
				// name and the original message only.
				throw new Exception(string.Format("Failed to add Arduino library {0},{1}", libraryToAdd, e.Message));
			}
		}

		/// <summary>
		/// Recursively copies Src into Dst, creating Dst when needed and overwriting files of the
		/// same name. A separator is appended first because child paths are built by concatenation:
		/// Dst C:\b and entry C:\a\x.h give C:\b\x.h, not C:\bx.h.
		/// </summary>
		public static void copyDirectory(string Src, string Dst)
		{
			if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
				Dst += Path.DirectorySeparatorChar;
			if (!Directory.Exists(Dst))
				Directory.CreateDirectory(Dst);
			String[] files = Directory.GetFileSystemEntries(Src);
			foreach (string element in files)
			{
				if (Directory.Exists(element))
					copyDirectory(element, Dst + Path.GetFileName(element));
				else
					File.Copy(element, Dst + Path.GetFileName(element), true);
			}
		}

		/// <summary>
		/// Create a backup of the library before copying new files.
		/// </summary>
		/// <param name="library">Library being copied</param>
		/// <param name="backupFolder">Folder receiving the backup</param>
		private void BackupLibrary(ArduinoLibrary library, String backupFolder)
		{
			// A missing source folder is skipped; other copy failures surface through the
			// wrapper in AddLibraries.
			IProjectHandle projecthandle = GetActiveProject().Object as IProjectHandle;
			// Example for library Servo: ProjectFolder\include\Libraries\Servo is mirrored into
			// backupFolder\include, so the library name is not repeated inside the backup.
			String includeBackupFolder = Path.Combine(backupFolder, "include");
			String includeSource = Path.Combine(projecthandle.ProjectFolder, "include", "Libraries", library.Name);
			if (Directory.Exists(includeSource))
				ArduinoLibraryImport.copyDirectory(includeSource, includeBackupFolder);
			String srcBackupFolder = Path.Combine(backupFolder, "src");
			String srcSource = Path.Combine(projecthandle.ProjectFolder, "src", "Libraries", library.Name);
			if (Directory.Exists(srcSource))
				ArduinoLibraryImport.copyDirectory(srcSource, srcBackupFolder);
		}

		/// <summary>
		/// Copies header/source files to /include and /src folders of the project.
		/// </summary>
		/// <param name="handle">Project handle into which the files need to be copied</param>
		/// <param name="library">Library information</param>
		/// <param name="overwrite">Boolean flag to indicate whether to overwrite existing files in project</param>
		private static void CopyFiles(IProjectHandle handle, ArduinoLibrary library, bool overwrite = false)
		{
			// Headers target include\libraries and sources target src\libraries; both take the
			// library folder and name and search all its subdirectories.
			ArduinoFileCopyInfo headerCopyInfo = new ArduinoFileCopyInfo
				(
				string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), new string[] { "include", "libraries" }),
				ArduinoFileType.Header,
				library.Path,
				library.Name,
				string.Empty,
				SearchOption.AllDirectories,
				overwrite: overwrite,
				link: false
				);

			ArduinoFileCopyInfo sourceCopyInfo = new ArduinoFileCopyInfo
				(
				string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), new string[] { "src", "libraries" }),
				ArduinoFileType.SourceFile,
				library.Path,
				library.Name,
				string.Empty,
				SearchOption.AllDirectories,
				overwrite: overwrite,
				link: false
				);

			var amanager = new ArduinoSourceFilesManager(handle);
			amanager.Copy(new ArduinoFileCopyInfo[] { headerCopyInfo, sourceCopyInfo });
		}
		/// <summary>
		/// Removes the library's include and src folders from the project items, then deletes them
		/// from disk. Any exception is swallowed, so the copy that follows in AddLibraries runs
		/// regardless.
		/// </summary>
		private void RemoveLibrary(IProjectHandle handle, String libraryName)
		{
			String includeStem = System.IO.Path.Combine("include", "libraries", libraryName);
			String sourceStem = System.IO.Path.Combine("src", "libraries", libraryName);
			try
			{
				handle.RemoveFile(includeStem, false);
				handle.RemoveFile(sourceStem, false);
				String includePath = System.IO.Path.Combine(handle.ProjectFolder, includeStem);
				String sourcePath = System.IO.Path.Combine(handle.ProjectFolder, sourceStem);
				if (Directory.Exists(includePath))
				{
					Directory.Delete(includePath, true);
				}
				if (Directory.Exists(sourcePath))
				{
					Directory.Delete(sourcePath, true);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Check for duplicate file names between already added library and existing library
		/// </summary>
		/// <param name="projecthandle">Active project.</param>
		/// <param name="library">Library being copied</param>
		/// <returns></returns>
		private bool CheckForDuplicates(IProjectHandle projecthandle, ArduinoLibrary library)
		{
			String includeStem = System.IO.Path.Combine("include", "libraries", library.Name);
			String sourceStem = System.IO.Path.Combine("src", "libraries", library.Name);
			List<String> projFiles = new List<string>(projecthandle.GetFiles());
			// A project file counts as a duplicate when its path, cut just after the first
			// occurrence of the name, equals either stem. Example: src\libraries\Servo\Servo.cpp
			// with Servo finds it at index 14, keeps src\libraries\ and rebuilds
			// src\libraries\Servo, a match. The comparison is case-sensitive.
			foreach (string cunit in projFiles)
			{
				if (cunit.IndexOf(library.Name) != -1)
				{
					String filestem = string.Empty;
					int colonIndex = cunit.IndexOf(library.Name);
					if (colonIndex != -1)
					{
						filestem = System.IO.Path.Combine(cunit.Substring(0, colonIndex), library.Name);
					}
					if (filestem == includeStem || filestem == sourceStem)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Loads the Arduino libraries present in the library folder.
		/// </summary>
		/// <returns>Enumerable of ArduinoLibrary</returns>
		public IEnumerable<ArduinoLibrary> LoadArduinoLibraries()
		{
			// Any exception while creating the service or enumerating is swallowed, and the
			// previously loaded list is returned.
			try
			{
				var srv = new LibraryService(ArduinoIDEPath);
				libraryInfoList = srv.EnumerateLibraries();
			}
			catch
			{
			}
			return libraryInfoList;
		}

		/// <summary>
		/// Backs up the project's copy of each library header at the same relative place under
		/// include, then overwrites it. Example: libPath C:\lib\Servo and file
		/// C:\lib\Servo\src\Servo.h give src\Servo.h and folder include\src.
		/// </summary>
		private void BackupIncludeDirectories(IEnumerable<String> files, String libPath, bool isDuplicateLibrary, bool backup, String backupFolder)
		{
			IProjectHandle projectHandle = GetActiveProject().Object as IProjectHandle;
			foreach (var file in files)
			{
				// The trailing backslash makes libPath a folder base for MakeRelativeUri; the
				// URI's forward slashes are turned back into backslashes.
				var relativePath = (new Uri(libPath + "\\").MakeRelativeUri(new Uri(file))).ToString().Replace('/', '\\');
				var relativeDir = Path.Combine("include\\", relativePath);
				var projectDirRelativeToPath = relativeDir.Substring(0, relativeDir.LastIndexOf('\\'));
				try
				{
					var projectIncludeFilePath = Path.Combine(projectHandle.ProjectFolder, projectDirRelativeToPath, Path.GetFileName(file));
					var backupFilePath = Path.Combine(backupFolder, projectDirRelativeToPath);
					if (!Directory.Exists(backupFilePath))
					{
						Directory.CreateDirectory(backupFilePath);
					}
					var backupInclude = Path.Combine(backupFilePath, Path.GetFileName(file));
					// The backup copy runs before the overwrite so the old file is kept; only
					// AddFileFailureException is caught, so other IO errors stop the loop.
					File.Copy(projectIncludeFilePath, backupInclude, true);
					File.Copy(file, projectIncludeFilePath, true);
				}
				catch (AddFileFailureException)
				{
				}
			}
		}

		/// <summary>
		/// Works like the header backup, but the relative folder sits directly under the project
		/// folder: src\Servo.cpp maps to ProjectFolder\src and backupFolder\src.
		/// </summary>
		private void BackupSourceFiles(IEnumerable<String> files, String libPath, bool isDuplicateLibrary, bool backup, String backupFolder)
		{
			var projectHandle = GetActiveProject().Object as IProjectHandle;
			foreach (var file in files)
			{
				var relativePath = (new Uri(libPath + "\\").MakeRelativeUri(new Uri(file))).ToString().Replace('/', '\\');
				var projectDirRelativeToPath = relativePath.Substring(0, relativePath.LastIndexOf('\\'));
				try
				{
					var projectDirFile = Path.Combine(projectHandle.ProjectFolder, projectDirRelativeToPath, Path.GetFileName(file));
					var backupDirForExistingFile = Path.Combine(backupFolder, projectDirRelativeToPath);
					if (!Directory.Exists(backupDirForExistingFile))
					{
						Directory.CreateDirectory(backupDirForExistingFile);
					}
					var backupSrcFile = Path.Combine(backupDirForExistingFile, Path.GetFileName(file));
					File.Copy(projectDirFile, backupSrcFile, true);
					File.Copy(file, projectDirFile, true);
				}
				catch (AddFileFailureException)
				{
				}
			}
		}

		/// <summary>
		/// Adds the library's include path to project allowing the project to resolve header files from the library directly.
		/// </summary>
		/// <param name="library">Library being copied</param>
		/// <param name="projecthandle">Active project</param>
		private void AddIncludePaths(ArduinoLibrary library, IProjectHandle projecthandle)
		{
			// Builds project-relative include paths and adds them to every configuration's
			// toolchain options. The copied top-level folder is always added, plus one path per
			// subfolder of the library's src folder, or of its root when src is missing.
			List<string> libraryIncludePaths = new List<string>();
			var searchPath = System.IO.Path.Combine(library.Path, "src");
			if (!Directory.Exists(searchPath))
			{
				searchPath = library.Path;
			}
			var topLevelIncludePath = System.IO.Path.Combine("../include", "libraries", library.Name);
			libraryIncludePaths.Add(topLevelIncludePath);
			var directoryList = new List<string>(System.IO.Directory.EnumerateDirectories(searchPath, "*.*", SearchOption.AllDirectories));
			foreach (var directory in directoryList)
			{
				var relativeDir = new Uri(searchPath).MakeRelativeUri(new Uri(directory)).ToString();
				var includePath = System.IO.Path.Combine("../include", "libraries", library.Name, relativeDir);
				libraryIncludePaths.Add(includePath);
			}
			IEnumerable<string> configNames = projecthandle.GetConfigNames();
			foreach (var configName in configNames)
			{
				// A null result from SetIncludePaths leaves that configuration uncommitted.
				var optionSet = ProjectImportHelper.GetToolchainOptions(projecthandle, configName);
				var newOptionSet = ProjectImportHelper.SetIncludePaths(optionSet, libraryIncludePaths);
				if (newOptionSet != null)
				{
					ProjectImportHelper.Commit(projecthandle, newOptionSet, configName);
				}
			}
		}

		/// <summary>
		/// Returns Active Project
		/// </summary>
		/// <returns></returns>
		public static EnvDTE.Project GetActiveProject()
		{
			// Throws when DTE is unavailable; otherwise returns the first project selected in
			// Solution Explorer, or null when none is.
			DTE dte = ATServiceProvider.GetServiceProvider().GetService(typeof(SDTE)) as DTE;
			if (dte == null)
			{
				throw new InvalidOperationException("Unable to get DTE");
			}

			EnvDTE.Project project = null;
			Array objList = dte.ActiveSolutionProjects as Array;
			if (objList != null && objList.Length > 0)
			{
				project = objList.GetValue(0) as EnvDTE.Project;
			}

			return project;
		}
	}
}
