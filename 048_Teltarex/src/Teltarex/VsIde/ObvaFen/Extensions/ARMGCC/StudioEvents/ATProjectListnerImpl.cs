using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp;

using System.ComponentModel.Composition;
using ObvaFen.Framework;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.StudioEvents
{
	/// <summary>
	/// Exported through MEF so that the host finds this listener without explicit registration.
	/// </summary>
	[Export(typeof(ATProjectListener))]
	public class ATProjectListnerImpl : ATProjectListener
    {
		public override void OnProjectCreated(ProjectCreatedEventArgs args)
		{
            StudioEvents studioEventsService = StudioEvents.Instance;
            studioEventsService.StudioEventsService_OnProjectCreated(args);
        }

		/// <summary>
		/// Method to migrate the ARMGCC projects. This method will be called during before project open and removes all the ASF old references.
		/// </summary>
		/// <param name="args"></param>
		public override void OnBeforeProjectUpgrade(ProjectUpgradeEventArgs args)
		{
		    var newVersion = args.NewVersion;
			// Migration runs only when the upgrade targets version "7.0".
			if (newVersion == "7.0")
			{
				var projectHandle = args.Project;
				// Projects that still carry ASF options, and project nodes of type
				// ObjProjectsNode, are left alone.
				if (projectHandle != null && !IsAsfProject(projectHandle) && projectHandle.GetType().Name != "ObjProjectsNode")
				{
					RemoveObsoleteFromProject(projectHandle);
				}
			}
		}

		private void RemoveObsoleteFromProject(IProjectHandle projectHandle)
		{
			// Files are removed before the toolchain settings are rewritten.
			RemoveObsoleteCmsisFilesFromProject(projectHandle);
			RemoveObsoleteCmsisToolchainSettings(projectHandle);
		}

		private static bool IsAsfProject(IProjectHandle projectHandle)
		{
			string frameworkConfig = projectHandle.GetProperty("AsfFrameworkConfig");
			if (string.IsNullOrEmpty(frameworkConfig))
			{
				// If the ASF framework config is empty it is not a AS6 ASF project.
				return false;
			}

			XmlDocument xmlDocument = new XmlDocument();
			// A config string that is not well-formed XML throws here, and the exception goes on
			// to the upgrade caller.
			xmlDocument.Load(new StringReader(frameworkConfig));

			// This is a AS6 ASF project if the ASF framework config contains any options.
			return xmlDocument.GetElementsByTagName("option").Count > 0;
		}

		private void RemoveObsoleteCmsisToolchainSettings(IProjectHandle projectHandle)
		{
			// Remove all obsolete CMSIS references from all SAM projects.
			if (projectHandle.DeviceName.IndexOf("SAM", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				foreach (string configName in projectHandle.GetConfigNames())
				{
					// Get project toolchain options from project properties.
				    ProjectToolchainOptions projectToolchainOptions = GetToolchainOptions(projectHandle, configName);

			        // This assumes the C compiler options exist. A C++-only layout with a null
			        // CCompiler would throw here.
			        var removeOptions = new Dictionary<string, IList<string>>
			        {
			            { "include", GetObsoleteCmsisPaths(projectToolchainOptions.CCompiler.IncludePaths) }
			        };

					// Remove obsolete CMSIS linker scripts.
					RemoveObsoleteCmsisLinkerScripts(projectToolchainOptions, removeOptions);

					// Remove all obsolete options.
					projectToolchainOptions.RemoveOptions(removeOptions);

					// Save updated project properties.
					projectHandle.SetProperty("ToolchainSettings", projectToolchainOptions.ToString(), configName);
				}
			}
		}

        /// <summary>
        /// Returns null for languages other than C and C++, which the caller does not check. It is
        /// virtual so that subclasses can supply options.
        /// </summary>
        protected virtual ProjectToolchainOptions GetToolchainOptions(IProjectHandle projectHandle, string configName)
		{
			string toolchainSettings = projectHandle.GetProperty("ToolchainSettings", configName);

            var toolchain = new ArmGcc32BitToolchainProvider().Create(projectHandle.ToolchainName);

            ToolchainUtilityHelper.SetFlavouredBasePath(toolchain, projectHandle);

            ProjectToolchainOptions projectToolchainOptions = null;

            if (projectHandle.Language == Language.C)
            {
                projectToolchainOptions = (toolchain as CCompilerToolchain).CreateProjectToolchainOptions(toolchainSettings, projectHandle.DeviceName);
            }
            else if (projectHandle.Language == Language.CPP)
            {
                projectToolchainOptions = (toolchain as CppCompilerToolchain).CreateProjectToolchainOptions(toolchainSettings, projectHandle.DeviceName);
            }

			return projectToolchainOptions;
		}

		private static void RemoveObsoleteCmsisLinkerScripts(ProjectToolchainOptions projectToolchainOptions, Dictionary<string, IList<string>> removeOptions)
		{
			string linkerFileName = string.Empty;

			var libraryPaths = projectToolchainOptions.Linker.LibrarySearchPaths;
			// Slashes are normalized to backslashes before the prefix test, so both separator
			// styles match.
			List<string> cmsisLinkerScriptsLibrarySearchPaths = libraryPaths.Select(l => l.Replace("/", "\\")).Where(l => l.StartsWith(@"..\cmsis\linkerScripts")).ToList();

			// Only the first -T argument made of word characters ending in .ld is taken. With no
			// match the file name stays empty, and each script path below names just the
			// directory.
			var regex = new Regex(@"-T(\w+\.ld)");
			if (regex.IsMatch(projectToolchainOptions.Linker.MiscellaneousSettings))
			{
				// Get Linker file name from -T argument.
				linkerFileName = regex.Match(projectToolchainOptions.Linker.MiscellaneousSettings).Groups[1].Value;
			}

			removeOptions.Add("linkerScript", cmsisLinkerScriptsLibrarySearchPaths.Select(path => Path.Combine(path, linkerFileName)).ToList());
		}

		private static void RemoveObsoleteCmsisFilesFromProject(IProjectHandle projectHandle)
		{
			// Selects project-relative paths that begin with "cmsis". The test is case-sensitive.
			IEnumerable<string> cmsisFiles = projectHandle.GetAllFiles().Where(file => file.Replace("/", "\\").StartsWith("cmsis"));

			cmsisFiles.ForEach(file =>
			{
				try
				{
					// The trailing separator is trimmed so that folder entries match the
					// hierarchy's item names.
					projectHandle.RemoveFile(file.TrimEnd(Path.DirectorySeparatorChar), false);
				}
					// Catching a ignoring expception for missing file. There is a bug in ASF 3.20 framework config which will generate more then 600 files. Most of the files are deleted and will be ignored.
				catch (FileHierarchyDoesNotExistException)
				{
				}
			});
		}

		private static IList<string> GetObsoleteCmsisPaths(IList<string> includes)
		{
			List<string> cmsisIncludes = new List<string>();

			// Paths are normalized to backslashes before matching, but the returned entries are
			// the normalized copies, not the originals.
			includes.ForEach(i =>
			{
				i = i.Replace("/", "\\");

				/*Generating relative path for all the CMSIS project include paths present under $(ToolchainDir)\..\..\CMSIS_Teltarex is only because the Project directory is un-deterministic.
                and backlash is ignored on purpose!*/

				if (i.Contains(@"$(ToolchainDir)\..\..\CMSIS_Teltarex"))
				{
					cmsisIncludes.Add(i);
				}
			});

			return cmsisIncludes;
		}
	}
}
