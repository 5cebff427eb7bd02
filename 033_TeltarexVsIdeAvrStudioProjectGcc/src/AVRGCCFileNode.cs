/*
 * Provides the Solution Explorer node for a file in an AVR GCC project. It marks its project item
 * with the "compile" subtype, answers and runs the commands of the AVR GCC command set (remove,
 * delete, compile and go-to-implementation), and falls back to the base node for every other
 * command group. Command availability depends on whether a build is running and on the extensions
 * of the selected files. The node subscribes to active-configuration changes when it is built and
 * unsubscribes in Dispose. Removing the node first deletes the build outputs found through its
 * hierarchy-relative path.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;

	using global::ObvaFen.Extensibility.Toolchain;
	using global::ObvaFen.Services;
	using global::ObvaFen.Utilities;
	using global::ObvaFen.Utilities.Resources;
	using global::ObvaFen.Utilities.Shell;
	using Teltarex.VsIde.AvrStudio.Project.Management;

	using EnvDTE;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Project;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	public class AvrGccFileNode : AvrFileNode
	{
        /// <summary>
        /// CreatePropertiesObject compares these entries with Equals against the lowercased caption
        /// extension, so each entry must be lowercase and keep its leading dot. For example,
        /// "Main.C" gives ".c", which matches.
        /// </summary>
        private readonly string[] supportedExtensions = new[] { ".c", ".cpp",".s", ".x", ".h" };

		/// <summary>
		/// Each node creates its own listener in the constructor. Only Dispose(true) detaches the
		/// handler and disposes the listener, so an undisposed node keeps receiving configuration
		/// events.
		/// </summary>
		UpdateConfigurationEventListener updatesolutionchangedlistener;

		private AvrGCCNode projectnode;

		/// <summary>
		/// Constructor for the FileNode
		/// </summary>
		internal AvrGccFileNode(ProjectNode root, ProjectElement e)
			:
			base(root,e)
		{
			// The cast throws when root is not an AvrGCCNode, so this node can only be created
			// under that project type.
			this.projectnode = (AvrGCCNode)root;
			// Every item wrapped by this node gets SubType "compile", whatever its extension.
			e.SetMetadata(ProjectFileConstants.SubType, "compile");
			updatesolutionchangedlistener = 
						new UpdateConfigurationEventListener(new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)this.projectnode.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider))));
			updatesolutionchangedlistener.ActiveConfigurationChanged +=
					new EventHandler<ActiveConfigurationChangedEventArgs>(
							updatesolutionchangedlistener_ActiveConfigurationChanged);
		}

		/// <summary>
		/// Starts from the file name in the Include metadata and prepends the caption of each
		/// ancestor up to, but not including, the project node. For example, b.c under folders
		/// "src" then "a" gives "src\a\b.c". Captions are used, not disk paths.
		/// </summary>
		public string GetRelativePath()
		{
			string relativePath = Path.GetFileName(this.ItemNode.GetMetadata(ProjectFileConstants.Include));

			for (HierarchyNode node = this.Parent; node != null && !(node is ProjectNode); node = node.Parent)
			{
				relativePath = Path.Combine(node.Caption, relativePath);
			}

			return relativePath;
		}

		/// <summary>
		/// For this command set, Remove and Delete are decided by the helper, which receives the
		/// build-in-progress flag. Compile File is decided by IsCompileFileSelected. Any other
		/// command in the set is supported, and is enabled only when a project manager exists and
		/// no build is running.
		/// </summary>
		protected override int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
		{
			if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
			{
				if (cmd == AvrGccMenus.CommandRemoveFileFromProject.ID || cmd == AvrGccMenus.CommandDeleteFile.ID)
				{
					return DebugMenuCommandManager.DisableMenuCommandsDuringDebugging(ref result, base.ProjectMgr.BuildInProgress);
				}   
     
				if (cmd == AvrGccMenus.CommandCompileFile.ID)
				{
					return this.IsCompileFileSelected(ref result);
				}

				result |= QueryStatusResult.SUPPORTED;

				if (this.ProjectMgr != null && !this.ProjectMgr.BuildInProgress)
				{
					result |= QueryStatusResult.ENABLED;
				}

				return VSConstants.S_OK;
			}

			return base.QueryStatusOnNode(guidCmdGroup, cmd, pCmdText, ref result);
		}

		/// <summary>
		/// The null check runs before dispatch, so even commands from other groups throw when there
		/// is no project manager.
		/// </summary>
		protected override int ExecCommandOnNode(Guid guidCmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if (this.ProjectMgr == null)
			{
				throw new InvalidOperationException();
			}

			if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
			{
				switch (cmd)
				{
					// Command ids of this set that have no case here fall through to the base
					// handler.
					case AvrGccMenus.RemoveFileId:
						return this.RemoveFileFromProject();
					case AvrGccMenus.DeleteFileId:
						return this.DeleteFileFromProject();
					case AvrGccMenus.CompileFileID:
						return this.CompileSelectedFiles();
					case AvrGccMenus.GotoImplementation:
						// When DTE is unavailable, nothing runs and S_OK is still returned. When
						// the Visual Assist X command throws, a warning is reported and S_FALSE is
						// returned.
						DTE dte2 = ShellServices.DTE();
						if (dte2 != null)
						{
							try
							{
								dte2.ExecuteCommand("VAssistX.GotoImplementation", "");
							}
							catch(Exception)
							{
								ATServiceProvider.StatusService.ReportStatus(new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Warning, string.Format("Could not perform Goto Implementation, Please Make sure Visual Assist X Extension is installed and enabled ")));
								return VSConstants.S_FALSE;
							}
						}
						return VSConstants.S_OK;
				}
			}

			return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
		}

    	protected override bool IsFileOnDisk(bool showMessage)
		{
			if (showMessage)
			{
				// While the IDE is in debug mode, the base check runs without showing its message.
				// A caller's false is never turned into true.
				showMessage = ! (ShellServices.DTE().Mode == vsIDEMode.vsIDEModeDebug);
			}
            return base.IsFileOnDisk(showMessage);
		}

		protected override NodeProperties CreatePropertiesObject()
		{
			// ToLower is culture-sensitive, unlike the ToLowerInvariant used in
			// IsCompileFileSelected.
			string fileExt = System.IO.Path.GetExtension(this.Caption).ToLower();

            if (supportedExtensions.Any(x => x.Equals(fileExt)))
			{
                return new AvrFileNodeProperties(this, this.projectnode);
			}

			return base.CreatePropertiesObject();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in the constructor.
				updatesolutionchangedlistener.ActiveConfigurationChanged -=
					new EventHandler<ActiveConfigurationChangedEventArgs>(
							updatesolutionchangedlistener_ActiveConfigurationChanged);

				try
				{
					// Exceptions from disposing the listener are swallowed, so base.Dispose still
					// runs.
					updatesolutionchangedlistener.Dispose();	
				}
				catch(Exception)
				{
				}
			}

			base.Dispose(disposing);
		}

		public override void Remove(bool removeFromStorage)
		{
			// Outputs are deleted before base.Remove, while the parent chain that GetRelativePath
			// walks still exists. Linked items are only taken out of the project and never deleted
			// from storage.
			ProjectMgmtHelper.DeleteOutputFiles(this.GetRelativePath(), projectnode);
			this.ProjectMgr.SetProjectFileDirty(true);
			base.Remove(removeFromStorage && !IsLink());
		}

		protected override void DoDefaultAction()
		{
			// Call the base class to perform base bahavior on double click default action - such as handling excluded files
			base.DoDefaultAction();
			// The icon is refreshed after the base action, so it reflects any state that action
			// changed.
			this.RefreshIcon();
		}

	    protected override bool IsSupportedExtension(string toolchainName, string toolchainFlavour, string language)
		{
			// The language argument is compared with the names of the C and CPP enum values. Any
			// other language, or a toolchain lookup that returns null, yields false. The file
			// extension is passed without lowercasing, so ".C" is checked as written.
			if (language.Equals(global::ObvaFen.Extensibility.Toolchain.Language.C.ToString()))
			{
				var cCompilerToolchain = ATServiceProvider.ToolchainService.GetCCompilerToolchain(toolchainName, toolchainFlavour);
				if (cCompilerToolchain != null)
				{
                    return cCompilerToolchain.Compiler.SupportedInputFileExtensions.Contains(Path.GetExtension(this.FileName));
                }
			}
			else if (language.Equals(global::ObvaFen.Extensibility.Toolchain.Language.CPP.ToString()))
			{
				var cppCompilerToolchain = ATServiceProvider.ToolchainService.GetCppCompilerToolchain(toolchainName, toolchainFlavour);
				if (cppCompilerToolchain != null)
				{
                    return cppCompilerToolchain.CppCompiler.SupportedInputFileExtensions.Contains(Path.GetExtension(this.FileName));
                }
			}

            return false;
		}

		private int DeleteFileFromProject()
		{
			try
			{
				string message = "Permanently delete file " + this.FileName + " ?";
				const string title = "";
				OLEMSGICON icon = OLEMSGICON.OLEMSGICON_WARNING;
				OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL;
				OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;

				// Only OK leads to Remove(true), which deletes the outputs and, for a non-linked
				// file, the file on disk. Cancel also returns S_OK. Any exception is reported as a
				// warning and returns S_FALSE.
				int result = VsShellUtilities.ShowMessageBox(ProjectMgr.Site, message, title, icon, buttons, defaultButton);

				if (result == (int)VSConstants.MessageBoxResult.IDOK)
				{
					this.Remove(true);
				}

				return VSConstants.S_OK;
			}
			catch
			{
				ATServiceProvider.StatusService.ReportStatus(new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Warning, "Could not delete file"));
				return VSConstants.S_FALSE;
			}
		}

		private int RemoveFileFromProject()
		{
			try
			{
				ProjectMgmtHelper.DeleteOutputFiles(this.GetRelativePath(), projectnode);
				// Unlike DeleteFileFromProject, this excludes the item and leaves the source file
				// on disk; only its outputs are deleted.
				this.ExcludeFromProject();
				return VSConstants.S_OK;
			}
			catch
			{
				ATServiceProvider.StatusService.ReportStatus(new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Warning, "Could not remove file from project"));
				return VSConstants.S_FALSE;
			}
        }

		private int CompileSelectedFiles()
		{
			var select = this.projectnode.GetSelectedNodes();
			return VSConstants.S_OK;
		}
		
		private int IsCompileFileSelected(ref QueryStatusResult result)
		{
			try
			{
				// During a build, result is left unchanged and S_OK is returned, so the command is
				// neither supported nor enabled.
				if (this.ProjectMgr.BuildInProgress)
				{
					return VSConstants.S_OK;
				}

				var selectedNodes = this.ProjectMgr.GetSelectedNodes();

				// The command is enabled only if every selected node's lowercased caption
				// extension is in the language's compilable list. All returns true for an empty
				// selection.
				if (selectedNodes.All(node => this.projectnode.Language.GetCompilableFileExtensions().Contains(Path.GetExtension(node.Caption).ToLowerInvariant())))
				{
					result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
				}
			}
			catch (Exception e)
			{
				Status errStatus = new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Error, string.Format(Resources.CouldNotCompareSoftwareFrameworkFiles, e.Message), e.InnerException);
				ATServiceProvider.StatusService.ReportStatus(errStatus);

				return VSConstants.S_FALSE;
			}

			return VSConstants.S_OK;
		}

		private void updatesolutionchangedlistener_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
		{
			// Any non-null hierarchy is accepted; the event is not checked against this node's
			// project, so every file node reacts.
			if(e.Hierarchy == null)
			{
				return;
			}

			IVsUIHierarchyWindow hierarchyWindow = VsShellUtilities.GetUIHierarchyWindow(base.ProjectMgr.Site, SolutionExplorer);

			if (hierarchyWindow != null)
			{
				uint nodeState;
				hierarchyWindow.GetItemState(this, this.ID, (uint)__VSHIERARCHYITEMSTATE.HIS_Expanded, out nodeState);

				// Only an expanded node is collapsed and then expanded again in the hierarchy
				// window; a collapsed node is left alone.
				if (nodeState == (uint)__VSHIERARCHYITEMSTATE.HIS_Expanded)
				{
					hierarchyWindow.ExpandItem(this, this.ID, EXPANDFLAGS.EXPF_CollapseFolder);
					hierarchyWindow.ExpandItem(this, this.ID, EXPANDFLAGS.EXPF_ExpandFolder);
				}
			}
		}
	}
}
