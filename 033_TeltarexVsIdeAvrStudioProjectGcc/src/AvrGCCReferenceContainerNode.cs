/*
 * Keeps the References node of an AVR GCC project tree in step with the build project. Project
 * references come from the build project's "ProjectReference" items, and library entries come from
 * the active configuration's linker library list. LoadReferencesFromBuildProject first calls
 * EnumerateToolchainLibraries, which also refills the shared LibrarySearchPaths field;
 * GetLibraryPath reads that field, so it must run after enumeration. A file picked in a reference
 * dialog becomes no node of its own but is handed to the project's linker library list. Two custom
 * commands either add a project reference or paste a copied library.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	public class AvrGCCReferenceContainerNode : ReferenceContainerNodeEx
	{
		public AvrGCCReferenceContainerNode(ProjectNode project)
			: base(project)
		{ }
		
		protected override ProjectReferenceNode CreateProjectReferenceNode(ProjectElement element)
		{
			return new AvrGCCProjectReferenceNode(ProjectMgr, element);
		}

		protected override ProjectReferenceNode CreateProjectReferenceNode(VSCOMPONENTSELECTORDATA selectorData)
		{
			return new AvrGCCProjectReferenceNode(ProjectMgr, selectorData.bstrTitle, selectorData.bstrFile, selectorData.bstrProjRef);
		}
		
		/// <summary>
		/// Throws when no file is given and ignores a file that does not exist. Otherwise the name
		/// without extension and the folder go in as one library, so "lib/libm.a" is added as
		/// "libm" from "lib". It returns null in every case, so no node is inserted by this call.
		/// </summary>
		protected override ReferenceNode CreateFileComponent(VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null)
		{
			if (selectorData.bstrFile == null)
				throw new ArgumentNullException("selectorData");

			if (!File.Exists(selectorData.bstrFile))
				return null;

			(ProjectMgr as AvrGCCNode).ModifyAssemblyReferences(
				new List<ToolchainLibrary>
				{
					new ToolchainLibrary(Path.GetFileNameWithoutExtension(selectorData.bstrFile), Path.GetDirectoryName(selectorData.bstrFile))
				}, LibraryAction.Add, true);

			return null;
		}


		public override string Caption
		{
			get
			{
				return VirtualNodeName;
			}
		}

		public override int SortPriority
		{
			get
			{
				return 301;
			}
		}

		/// <summary>
		/// Only project references go through the base loader; library nodes are built separately
		/// in LoadReferencesFromBuildProject.
		/// </summary>
		protected override string[] SupportedReferenceTypes { get { return new string[] { "ProjectReference" }; } }

		/// <summary>
		/// Null until EnumerateToolchainLibraries has run, and replaced by a new list on each run.
		/// </summary>
		private List<string> LibrarySearchPaths;

		protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
		{
			if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
			{
				switch (cmd)
				{
					// Command 293 is always offered and enabled in this command set.
					case 293:
						result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
						return VSConstants.S_OK;
					case 297:
						return SetPasteMenuState(ref result);
				}
			}

			return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
		}

		/// <summary>
		/// Paste is reported as supported in both cases, so the command is handled here; it is only
		/// hidden, never disabled, when nothing valid was copied.
		/// </summary>
		private int SetPasteMenuState(ref QueryStatusResult result)
		{
			if (ReferenceCopyState.IsValidCopyState())
				result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
			else
				result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;

			return VSConstants.S_OK;
		}

		protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
			{
				if (cmd == 293)
					return ProjectMgr.AddProjectReference();

				switch (cmd)
				{
					// Paste runs only when the project implements IReferenceManager, but S_OK is
					// returned either way.
					case 297:
						(ProjectMgr as IReferenceManager)?.PasteLibrary();
						return VSConstants.S_OK;
				}

			}
			//Needed to update icons of project references in project hierarchy.
			else if (cmdGroup == VsMenus.guidVsUIHierarchyWindowCmds)
			{
				// After the icon refresh of each child, the command still goes on to the base
				// handler.
				if (cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick ||
					cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey
					)
					for (var node = FirstChild; node != null; node = node.NextSibling)
						OnPropertyChanged(node, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
			}

			return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
		}

		protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
		{
			return true;
		}

		/// <summary>
		/// The expected captions are each project reference's "Name" metadata plus each linker
		/// library name. Nodes not in that list are removed, and missing library nodes are added
		/// before the base loader handles project references.
		/// </summary>
		public override void LoadReferencesFromBuildProject(Microsoft.Build.Evaluation.Project buildProject)
		{
			List<string> libraries = EnumerateToolchainLibraries();

			var projectReferenceNodes = ProjectMgr.BuildProject.GetItems("ProjectReference");

			// If the enumeration is not a List, this is null and both the early-exit check and the
			// removal pass are skipped.
			var referenceNodes = EnumReferences() as List<ReferenceNode>;
			List<string> captions = new List<string>();
			captions.AddRange(projectReferenceNodes.Select(pRef => pRef.GetMetadataValue("Name")).ToList());
			captions.AddRange(libraries);
			if (referenceNodes != null)
			{
				List<string> nodeNames = referenceNodes.Select(x => x.Caption).ToList();
				// When the project references plus linker libraries match the captions of the
				// nodes already shown, the tree is left as it is.
				if (captions.Count == nodeNames.Count && captions.All(nodeNames.Contains)) //list of current references is same as inmemory reference list.
				{
					return; 
				}
			}
			referenceNodes?.ForEach(x =>
				{
					// Removal compares captions case-sensitively, while the add check below
					// ignores case.
					if (!captions.Contains(x.Caption))
					{
						if (x is ProjectReferenceNode)
						{
							(x as ProjectReferenceNode).Remove(false);
						}
						else if (x is AvrGCCAssemblyReferenceNode)
						{
							(x as AvrGCCAssemblyReferenceNode).RemoveNode();
						}
					}
				});

			libraries.ForEach(library =>
			{
				var path = GetLibraryPath(library);
				// A library whose folder cannot be found gets no node.
				if (!string.IsNullOrEmpty(path))
				{
					var node = CreateReferenceNode(new ToolchainLibrary(library, path));
					if(node != null)
					{
						bool nodeExists = false;
						for (var existingNode = FirstChild; existingNode != null && !nodeExists; existingNode = existingNode.NextSibling)
						{
							if (string.Compare(existingNode.Caption, node.Caption, StringComparison.OrdinalIgnoreCase) == 0)
								nodeExists = true;
						}
						if (!nodeExists)
							AddChild(node);
					}
				}
			});

			base.LoadReferencesFromBuildProject(buildProject);
		}

		private ReferenceNode CreateReferenceNode(ToolchainLibrary library)
		{
			return new AvrGCCAssemblyReferenceNode(ProjectMgr, library);
		}

		/// <summary>
		/// Returns the folder, not the file, where the library was found. Search paths are tried in
		/// order, and relative ones are joined to OutputDirectory. For example, with name "m",
		/// extension "a", output "Debug" and search path "../lib", it checks "Debug/../lib/m.a". If
		/// nothing matches and the name is a device-supported toolchain library, the toolchain
		/// package's base path is returned; otherwise the result is empty.
		/// </summary>
		private string GetLibraryPath(string libraryName)
		{
			string fullPath = string.Empty;
			string OutputDirectory = string.Empty;

			AvrGCCNode projectMgr = ProjectMgr as AvrGCCNode;
			if (projectMgr != null)
			{
				OutputDirectory = projectMgr.BuildProject.GetPropertyValue("OutputDirectory");
			}

			foreach (var searchPath in LibrarySearchPaths)
			{
				string LibrarySearchPath = searchPath;

				// Once the extension is added, libraryName keeps it, so later search paths test
				// the same file name.
				if (!Path.HasExtension(libraryName))
				{
					string libraryExtension = GetToolChainSpecificLibraryFileExtension();
					if (!string.IsNullOrEmpty(libraryExtension))
						libraryName = Path.ChangeExtension(libraryName, libraryExtension);
				}

				if (!Path.IsPathRooted(LibrarySearchPath) && !string.IsNullOrEmpty(OutputDirectory))
				{
					LibrarySearchPath = Path.Combine(OutputDirectory, searchPath);
				}

				if (File.Exists(Path.Combine(LibrarySearchPath, libraryName)))
				{
					fullPath = LibrarySearchPath;
					break;
				}
			}

			if (string.IsNullOrEmpty(fullPath) && projectMgr != null && IsToolchainLibrary(libraryName))
			{
				string toolchainName = projectMgr.BuildProject.GetPropertyValue("ToolchainName");
				string toolchainFlavour = projectMgr.BuildProject.GetPropertyValue("ToolchainFlavour");
				var ToolchainService = ATServiceProvider.ToolchainService;
				if (ToolchainService != null)
					return ToolchainService.GetPackagesManager(toolchainName).Find(toolchainFlavour).BasePath;
			}

			return fullPath;
		}

		/// <summary>
		/// Matches the name without its extension against the libraries the current toolchain lists
		/// for the project's device. Any failure is reported as a warning and counts as not a
		/// toolchain library.
		/// </summary>
		private bool IsToolchainLibrary(string libraryName)
		{
			try
			{
				AvrGCCNode projectMgr = ProjectMgr as AvrGCCNode;
				if (projectMgr == null) return false;

				string device = projectMgr.GetProjectProperty("avrdevice");
				var supportedLibraries = projectMgr
					.GetCurrentToolchain()
					.GetDeviceSupportInformationProvider()
					.GetSupportedToolchainLibraries(device);

				var pureLibraryName = Path.GetFileNameWithoutExtension(libraryName);
				return supportedLibraries.Contains(pureLibraryName);
			}
			catch (Exception ext)
			{
				ATServiceProvider.StatusService.ReportWarning(string.Format("Failed to load {0}: {1}", libraryName, ext.Message), ext);
				return false;
			}
		}

		/// <summary>
		/// An empty result leaves the library name without an extension.
		/// </summary>
		private string GetToolChainSpecificLibraryFileExtension()
		{
			AvrGCCNode projectMgr = ProjectMgr as AvrGCCNode;
			if (projectMgr != null)
			{
				return projectMgr.GetToolchainSpecificLibraryFileExtension();
			}

			return string.Empty;
		}

		internal List<string> EnumerateToolchainLibraries()
		{
			// Reset first, so each early return leaves no search paths from an earlier call.
			LibrarySearchPaths = new List<string>();
			List<string> libraries = new List<string>();
			AvrGCCNode projectMgr = ProjectMgr as AvrGCCNode;
			if (projectMgr == null)
				return libraries;

			// Without an active configuration name there is nothing to read, and an empty list is
			// returned.
			string strActiveCfgName = projectMgr.GetActiveConfiguration(projectMgr.BuildProject.GetPropertyValue("Name"));

			if (string.IsNullOrEmpty(strActiveCfgName))
				return libraries;

			ProjectToolchainOptions cfgOpt = null;

			cfgOpt = projectMgr.ConfigProvider.GetConfig(strActiveCfgName).Properties.ToolchainOptions;

			if (cfgOpt == null)
				return libraries;

			var tempLibraryCollection = cfgOpt.Linker.Libraries as List<string>;

			if (tempLibraryCollection == null)
				return libraries;

			if (libraries.Count == 0)
			{
				// This returns the linker's own list object, so a caller that changes it changes
				// the configuration's library list.
				libraries = tempLibraryCollection;
			}
			else
			{
				libraries.ForEach(x =>
				{
					if (!tempLibraryCollection.Contains(x))
						libraries.Remove(x);
				});
			}

			(cfgOpt.Linker.LibrarySearchPaths as List<string>).ForEach(x =>
			{
				// Search paths keep their order, and duplicates are dropped.
				if (!LibrarySearchPaths.Contains(x))
					LibrarySearchPaths.Add(x);
			});
			return libraries;
		}

	}
}
