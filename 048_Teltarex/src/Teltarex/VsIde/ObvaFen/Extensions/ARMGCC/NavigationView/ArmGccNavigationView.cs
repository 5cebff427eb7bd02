namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.NavigationView
{
	using System.Collections.Generic;
	using System.IO;
	using System;
	using System.Linq;

	using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;

    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;

    public class ArmGccNavigationView : INavigationViewInformation
	{
		private List<DependenciesNavigationViewData> _extDependencyFile;
        private IStatusReportService StatusReporter;

		/// <summary> 
		/// constructor 
		/// </summary> 
		public ArmGccNavigationView()
		{
		    this.StatusReporter = ATServiceProvider.StatusService;
			this._extDependencyFile = new List<DependenciesNavigationViewData>();
		}

		/// <summary> 
		/// methord to get labels information to populate in navigation window 
		/// </summary> 
		public IList<LabelsNavigationViewData> GetLabels()
		{
			return new List<LabelsNavigationViewData>();
		}

		/// <summary> 
		/// methord to get dependency information to populate in navigation window 
		/// </summary> 
		public IList<DependenciesNavigationViewData> GetExternalDependencyFiles()
		{
			// Results are appended to a field that is never cleared, so repeated calls return
			// entries from earlier calls as well.
			this.GetProjectIncludeFileList(global::ObvaFen.Extensibility.Toolchain.FileType.IncludeFile);
			this.GetProjectIncludeFileList(global::ObvaFen.Extensibility.Toolchain.FileType.ExternalDependencyFile);

			return this._extDependencyFile;
		}

		/// <summary> 
		/// methord to return the output files 
		/// </summary> 
		public IList<OutputNavigationViewData> GetOutputFiles()
		{
			var outputFiles = new List<OutputNavigationViewData>();

			var mainOutputFileNavigationInfo = this.GetOutputFileNavigationInfo();

			if (mainOutputFileNavigationInfo != null)
			{
				// main output file for library and executable projects
				outputFiles.Add(mainOutputFileNavigationInfo);
			}

			var additionalFileNavigationInfo = this.GetAdditionalOutputFiles();
			// Count() is evaluated on an already built list, so this adds nothing only when no
			// extra output file exists.
			if (additionalFileNavigationInfo.Count() > 0)
			{
				outputFiles.AddRange(additionalFileNavigationInfo);
			}

			return outputFiles;
		}

		private static readonly string[] ExpectedOutputFilesExtensions = new[] { ".eep", ".bin", ".hex", ".lss", ".map", ".srec" };

		/// <summary> 
		/// methord to get the additional output files 
		/// </summary> 
		private IEnumerable<OutputNavigationViewData> GetAdditionalOutputFiles()
		{
			var extraOutputFiles = new List<OutputNavigationViewData>();
			try
			{
				// Dont look up additional output files in library project
				if(BuildOutputArtifactType.StaticLibrary.ToString() == this.OutputType)
				{
					return extraOutputFiles;
				}

				// one of .eep/.hex/.bin/.lss/.map file
				extraOutputFiles.AddRange(from extension in ExpectedOutputFilesExtensions
										  let info = this.GetOutputFileNavigationInfo(extension)
										  where info != null
										  select info);
			}
			catch (Exception)
			{

			    if (this.StatusReporter != null)
			    {
			        // Any exception while probing files is reported with status code 12000. The
			        // files found before the failure are still returned.
			        this.StatusReporter.ReportStatus(new global::ObvaFen.Services.Status(12000, StatusSeverity.Error, "Could not get the additional output files"));
			    }

            }

			return extraOutputFiles;
		}

		/// <summary> 
		/// method to get output file navigation information 
		/// </summary> 
		private OutputNavigationViewData GetOutputFileNavigationInfo(string newExtension = "")
		{
			OutputNavigationViewData outputNavigationViewData = null;

			if (!string.IsNullOrEmpty(this.OutputFile))
			{
				string outputFile = this.OutputFile;
				if (!string.IsNullOrEmpty(newExtension))
				{
					outputFile = Path.ChangeExtension(this.OutputFile, newExtension);
				}

				var fullPath = Path.Combine(this.OutputDirectory, outputFile);
				if (File.Exists(fullPath))
				{
					outputNavigationViewData = new OutputNavigationViewData() { File = Path.GetFileName(outputFile), AbsolutePath = fullPath };
				}
			}
			return outputNavigationViewData;
		}

		/// <summary> 
		/// method to get the include path details from .d dependency file 
		/// </summary> 
		private void GetProjectIncludeFileList(FileType fileType)
		{
			if (!string.IsNullOrEmpty(this.OutputDirectory) && Directory.Exists(this.OutputDirectory))
			{
				// Searches subdirectories too, because object files and their .d files sit in
				// per-folder output directories.
				string[] strFiles = Directory.GetFiles(this.OutputDirectory, "*.d", SearchOption.AllDirectories);

				foreach (var filename in strFiles)
				{
					this._extDependencyFile.AddRange(this.GetDependencyfileDetails(filename, fileType));
				}
			}
		}

		/// <summary> 
		/// utility methord to format input string to succeed Uri.CheckSchemeName check in VS shell 
		/// </summary> 
		private string FormatInputString(string strInput)
		{
			//Avoid the special chars like \t in uri parameter patterns
			const string regx = "\\\\\\s+";
			const string replaceWith = " ";

			var regExpr = new System.Text.RegularExpressions.Regex(regx);
			var strTemp = regExpr.Replace(strInput, replaceWith);

			//strip off ':' at the end
			if (strTemp.EndsWith(":"))
			{
				strTemp = strTemp.Remove(strTemp.Length - 1).Trim();
			}

			return strTemp;
		}

		/// <summary> 
		/// methord to the include details from dependency file 
		/// internal builds .dphobj producing absolute path
        ///   external builds .d producing relative path
		/// </summary> 
		private List<DependenciesNavigationViewData> GetDependencyfileDetails(string strFilePath, FileType fileType)
		{
			var dependencyFiles = new List<DependenciesNavigationViewData>();
			string strReadline;

			using (var streamreader = new StreamReader(strFilePath))
			{
				// because separator between 'a.o: b.c d.h' and 'd.h:' is a \n
				while ((strReadline = streamreader.ReadLine()) != null)
				{
					// Only lines ending in ':' are taken. These are the empty targets make writes
					// for each header, so every header is read from its own line.
					if (!string.IsNullOrEmpty(strReadline) && strReadline.EndsWith(":"))
					{
						var strTemp = this.FormatInputString(strReadline);

						// The application pass keeps only rooted paths, and the dependency pass
						// keeps only relative ones.
						if (fileType == global::ObvaFen.Extensibility.Toolchain.FileType.IncludeFile && !Path.IsPathRooted(strTemp))
						{
							continue;
						}
						else if (fileType == FileType.ExternalDependencyFile && Path.IsPathRooted(strTemp))
						{
							continue;
						}

						// Relative paths are resolved against the output directory. Path.Combine
						// returns rooted paths unchanged.
						strTemp = Path.Combine(this.OutputDirectory, strTemp);

						strTemp = Path.GetFullPath(strTemp);

						DependenciesNavigationViewData dependenceNavigationViewdata;

                        // compare with toolchain base path to determine whether it is external user dependency file or belongs to toolchain
                        string toolchainBasePath = Directory.GetParent(CompilerToolchainBase.ToolchainBasepath) == null ? null : Directory.GetParent(CompilerToolchainBase.ToolchainBasepath).FullName;
	                    if (toolchainBasePath != null)
	                    {
	                        toolchainBasePath = Directory.GetParent(toolchainBasePath) == null ? null : Directory.GetParent(toolchainBasePath).FullName;
                        }

	                    if (toolchainBasePath == null || strTemp.ToLower().Contains(toolchainBasePath.ToLower()))
						{
							dependenceNavigationViewdata = new DependenciesNavigationViewData() { File = Path.GetFileName(strTemp), AbsolutePath = strTemp, FileType = fileType };
						}
						else
						{
							dependenceNavigationViewdata = new DependenciesNavigationViewData() { File = Path.GetFileName(strTemp), AbsolutePath = strTemp, FileType = FileType.ExternalDependencyFile };
						}

						// This duplicate check depends on how DependenciesNavigationViewData
						// defines equality, and it applies only within one .d file.
						if (!dependencyFiles.Contains(dependenceNavigationViewdata))
						{
							dependencyFiles.Add(dependenceNavigationViewdata);
						}
					}
				}
			}

			return dependencyFiles;
		}

		/// <summary> 
		/// variable to retain the output file 
		/// </summary> 
		public string OutputFile
		{
			get; set;
		}

		/// <summary> 
		/// variable to retain the project name 
		/// </summary> 
		public string ProjectName
		{
			get; set;
		}

		/// <summary> 
		/// variable to retain the output folder 
		/// </summary> 
		public string OutputDirectory
		{
			get; set;
		}

		/// <summary> 
		/// variable to retain the output type 
		/// </summary> 
		public string OutputType
		{
			get; set;
		}
	}
}
