namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	using global::ObvaFen.Extensibility.Toolchain;
	using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain;
	using global::ObvaFen.Services;

	/// <summary>
	/// Creates the navigation view as per the output files
	/// generated once the build is complted.
	/// </summary>
	public class AvrGccNavigationView : INavigationViewInformation
	{
		/// <summary>
		/// Companion files looked up next to OutputFile by swapping its extension. A file that does
		/// not exist is left out.
		/// </summary>
		private static readonly string[] ExpectedOutputFilesExtensions = { ".eep", ".hex", ".lss", ".map", ".srec" };
		private IStatusReportService StatusReporter;

		#region constructor
		public AvrGccNavigationView()
		{
			// This may be null outside the shell; every use checks for null first.
			StatusReporter = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SStatusReportService)) as IStatusReportService;
			_extDependencyFile = new List<DependenciesNavigationViewData>();
		}
		#endregion

		#region INavigationViewInformation Members
		/// <summary>
		/// Gets a list of out put labels based on the build files
		/// generated once the build is complete.
		/// </summary>
		/// <returns>A list of output label files.</returns>
		public IList<LabelsNavigationViewData> GetLabels()
		{
			// Always empty; this view shows no labels.
			return new List<LabelsNavigationViewData>();
		}

		/// <summary>
		/// Gets the External Dependecy file list.
		/// </summary>
		/// <returns>The dependency files found in the output directory.</returns>
		public IList<DependenciesNavigationViewData> GetExternalDependencyFiles()
		{
			_extDependencyFile = new List<DependenciesNavigationViewData>();

			// Get the dependency file values
			GetProjectIncludeFileList(FileType.ExternalDependencyFile);

			// Get the dependency file values
			GetProjectIncludeFileList(FileType.IncludeFile);

			// Each call starts from a fresh list, so repeated calls do not return
			// duplicate entries from earlier calls.
			return _extDependencyFile;
		}

		/// <summary>
		/// Gets the output files generated based on the output type.
		/// Project specific implementation.
		/// </summary>
		/// <returns>The output files that exist in the output directory.</returns>
		public IList<OutputNavigationViewData> GetOutputFiles()
		{
			var result = new List<OutputNavigationViewData>();

			// ProjectOutputFile is null when the solution explorer is
			// opened after a close and reopen of the studio
			var defaultPrimaryOutput = GetOutputFileNavigationInfo();
			if (defaultPrimaryOutput != null)
				result.Add(defaultPrimaryOutput);

			var additionalOutputFilesNavigationInfo = GetAdditionalOutputFiles();
			// The deferred result was already materialized into a list, so Count() here does not
			// re-read the disk.
			if (additionalOutputFilesNavigationInfo.Count() > 0)
				result.AddRange(additionalOutputFilesNavigationInfo);

			return result;
		}
		#endregion

		/// <summary>
		/// Gets the Additional Output files associated with the build
		/// Project specific implementation.
		/// </summary>
		/// <returns>The additional output files that exist.</returns>
		private IEnumerable<OutputNavigationViewData> GetAdditionalOutputFiles()
		{

			var additionalOutputView = new List<OutputNavigationViewData>();
			try
			{
				// No additional output files for libraries.
				if (BuildOutputArtifactType.StaticLibrary.ToString() == this.OutputType)
					return additionalOutputView;

				additionalOutputView.AddRange(
					ExpectedOutputFilesExtensions.Select(GetOutputFileNavigationInfo).Where(info => info != null));
			}
			catch (Exception)
			{
				if (StatusReporter != null)
				{
					StatusReporter.ReportStatus(new Status(12000,
						StatusSeverity.Warning, "Could not get the additional output files"));
				}
			}
			return additionalOutputView;
		}

		/// <summary>
		/// Gets a navigation view info for one output file in the project
		/// </summary>
		/// <param name="newExtension">New extension.</param>
		/// <returns>The navigation info, or null if the file does not exist.</returns>
		private OutputNavigationViewData GetOutputFileNavigationInfo(string newExtension="")
		{
			OutputNavigationViewData navigationInfo = null;
			// With no OutputFile set, nothing is looked up and null is returned.
			if (!string.IsNullOrEmpty(OutputFile))
			{
				string fileName = OutputFile;

				if (!string.IsNullOrEmpty(newExtension))
				{
					// Example: "app.elf" with ".hex" gives "app.hex", which is looked up in
					// OutputDirectory.
					fileName = Path.ChangeExtension(OutputFile, newExtension);
				}
				string path = Path.Combine(OutputDirectory, fileName);
				if (File.Exists(path))
				{
					navigationInfo = new OutputNavigationViewData
					{
						File = Path.GetFileName(fileName),
						AbsolutePath = path
					};

				}
			}
			return navigationInfo;
		}

		public string OutputFile { get; set; }

		public string ProjectName { get; set; }

		public string OutputDirectory { get; set; }

		public string OutputType { get; set; }

		/// <summary>
		/// List for dependency files.
		/// </summary>
		private List<DependenciesNavigationViewData> _extDependencyFile;

		/// <summary>
		/// Get the Include Directories for the project.
		/// </summary>
		/// <param name="fileType">file type</param>
		private void GetProjectIncludeFileList(FileType fileType)
		{
			if (!string.IsNullOrEmpty(OutputDirectory) && Directory.Exists(OutputDirectory))
			{
				// All .d files under OutputDirectory are scanned, including those in subfolders.
				var depFiles = Directory.GetFiles(OutputDirectory, "*.d", SearchOption.AllDirectories);

				foreach (var filename in depFiles)
				{
					_extDependencyFile.AddRange(GetDependencyfileDetails(filename, fileType));
				}
			}
		}

		/// <summary>
		/// Function to format the input string based on some specific characters present in the string.
		/// </summary>
		/// <param name="strInput">Input String</param>
		/// <returns>Formatted string</returns>
		private string FormatInputString(string strInput)
		{
			// Assign the RegularExpression to check for the whitespaces.
			string strRegExpresssion = @"\\\s+";

			// Assign the Replace Condition.
			string strReplace = " ";

			// Compile RegularExpression.
			Regex objRegularExpression = new Regex(strRegExpresssion);

			// Replace the multiple spaces with the single space .
			string strTempInputSource = objRegularExpression.Replace(strInput, strReplace);
			
			//Remove ":" from the file
			if (strTempInputSource.EndsWith(":"))
			{
				strTempInputSource = strTempInputSource.Remove(strTempInputSource.Length - 1).Trim();
			}
			
			return strTempInputSource;
		}

		/// <summary>
		/// Function to Get the Details from the input *.d <files></files>
		/// </summary>
		/// <param name="strFilePath">Input file(*.d)</param>
		/// <param name="fileType">file type</param>
		/// <returns>list of FileInfo</returns>
		private List<DependenciesNavigationViewData> GetDependencyfileDetails(string strFilePath, FileType fileType)
		{
			List<DependenciesNavigationViewData> lstFileInfo = new List<DependenciesNavigationViewData>();
			string strLine;

			using (StreamReader objStream = new StreamReader(strFilePath))
			{
				while ((strLine = objStream.ReadLine()) != null)
				{

					// Only lines ending in ':' are taken. These are the empty per-header targets
					// that gcc -MP writes, so each names one dependency.
					if (!string.IsNullOrEmpty(strLine) && strLine.EndsWith(":"))
					{
						strLine = FormatInputString(strLine);

						// The AbsoluteFile pass keeps only rooted paths. The ProjectFile pass
						// keeps relative ones and resolves them against OutputDirectory.
						if (fileType == FileType.ExternalDependencyFile)
						{
							if (!Path.IsPathRooted(strLine))
								continue;
						}
						else if (Path.IsPathRooted(strLine))
							continue;
						else
						{
							strLine = Path.Combine(OutputDirectory, strLine);
						}

						strLine = Path.GetFullPath(strLine);
						DependenciesNavigationViewData newEntry;
						// Goes two levels above ToolchainBasepath. If either parent is missing,
						// extRootPath is null and every file counts as a toolchain file.
						var extRootPath = Directory.GetParent(ToolchainBase.ToolchainBasepath) == null ? null : Directory.GetParent(ToolchainBase.ToolchainBasepath).FullName;
						extRootPath = extRootPath == null || Directory.GetParent(extRootPath) == null ? null : Directory.GetParent(extRootPath).FullName;

						// The match is a case-insensitive substring test on the full path.
						bool isToolchainFile = extRootPath == null || strLine.ToLower().Contains(extRootPath.ToLower());

						//Add to respective Data structure
						if (isToolchainFile)
						{
							newEntry = new DependenciesNavigationViewData { File = Path.GetFileName(strLine), AbsolutePath = strLine, FileType = fileType };
						}
						else
						{
							newEntry = new DependenciesNavigationViewData { File = Path.GetFileName(strLine), AbsolutePath = strLine, FileType = FileType.IncludeFile };
						}

						// Whether Contains removes duplicates depends on how
						// DependenciesNavigationViewData defines equality. It also only checks
						// entries from the current .d file.
						if (!lstFileInfo.Contains(newEntry))
						{
							lstFileInfo.Add(newEntry);
						}
					}
				}
			}

			return lstFileInfo;
		}
	}
}
