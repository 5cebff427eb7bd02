/*
 * Gives project-tree folder nodes their delete rules, rename check, command state and icons. A
 * running build or debug session blocks any delete or remove. Removal from the project also walks
 * the folder's children, descending into subfolders, and refuses if any file node among them is a
 * link. Icons come first from icon-provider extensions found through the component model service,
 * then from the base folder icons. RefreshIcon makes the shell ask for the icon again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
	public abstract class AvrFolderNode : Microsoft.VisualStudio.Project.FolderNode
	{
		#region ctor

		protected AvrFolderNode(ProjectNode root, string relativePath, ProjectElement element)
			: base(root, relativePath, element)
		{
		}
	
		#endregion

		#region Public methods

		public void RefreshIcon()
		{
			// Only the handle that matches the current expanded state is signalled, so an expanded
			// folder asks for its open icon and a collapsed one for its closed icon.
			this.OnPropertyChanged(this, IsExpanded ? (int)__VSHPROPID.VSHPROPID_OpenFolderIconHandle : (int)__VSHPROPID.VSHPROPID_IconHandle, 0);
		}

		protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
		{
            // This check comes first, so a build or debug session blocks even deleting from disk.
            if (ProjectMgr.BuildInProgress || DebugMenuCommandManager.IsDebuggingMode())
            {
                return false;
            }

            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
            {
                return true;
            }
            else if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject)
            {
                // Check if this folder contains a linked item. 
                // If so, the folder will not be allowed to be removed
                // from the project to prevent some issues.
                if (this.ContainsLinkedItem(this))
                {
                    return false;
                }

                return base.CanDeleteItem(deleteOperation);
            }

            // Any other delete operation is refused here rather than passed to the base class.
            return false;
        }
        public override int SetEditLabel(string label)
        {
            // An invalid name leaves the label unchanged and shows an error box with null text and
            // the invalid-file-name resource string as its caption. Both paths return S_OK, and
            // the base result is not passed on.
            if (Microsoft.VisualStudio.Project.Utilities.ContainsInvalidFileNameChars(label))
            {
                var strCaption = Microsoft.VisualStudio.Project.SR.GetString(Microsoft.VisualStudio.Project.SR.ErrorInvalidFileName, System.Globalization.CultureInfo.CurrentUICulture);

                string strText = null;
                var icon = OLEMSGICON.OLEMSGICON_CRITICAL;
                var buttons = OLEMSGBUTTON.OLEMSGBUTTON_OK;
                var defaultButtons = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
                VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, strText, strCaption, icon, buttons, defaultButtons);
            }
            else
            {
                base.SetEditLabel(label);
            }
            return VSConstants.S_OK;
        }

		#endregion

		#region Overridden methods

		protected override bool DisableCmdInCurrentMode(Guid commandGroup, uint command)
		{
			if (commandGroup == CommonVsCommandIds.RefreshToolboxCommandId.Guid && command == CommonVsCommandIds.RefreshToolboxCommandId.ID)
			{
				return true;	// Disable refresh toolbox.
			}

			return base.DisableCmdInCurrentMode(commandGroup, command);
		}

		
		/// <summary>
		/// Use custom icons if an Icon Provider is supported
		/// </summary>
		/// <param name="open"></param>
		/// <returns></returns>
		public override object GetIconHandle(bool open)
		{
			// Providers are tried in the order the component model returns them, and the first
			// that accepts the folder and gives a non-null handle wins; otherwise the base icon is
			// used. If the component model service is missing, this call throws.
			var extensionIconProviders = GetExtensionIconProviders();

			if (extensionIconProviders.Any())
			{
				foreach (IIconProvider iconProvider in extensionIconProviders)
				{
					if (iconProvider.HasValidFolderIcon(this, open))
					{
						object iconHandle = iconProvider.GetFolderIconHandle(this, open);
						if (iconHandle != null)	// Get the icon override
							return iconHandle;
					}
				}
			}

			return base.GetIconHandle(open);
		}
		private static IEnumerable<IIconProvider> GetExtensionIconProviders()
		{
			var serviceProvider = ATServiceProvider.GetService<SComponentModel, IComponentModel>();

			if (serviceProvider == null)
				throw new InvalidOperationException("Unable to get the component model service. Toolchain Provider cannot be initialized");

			return serviceProvider.GetExtensions<IIconProvider>();
		}

		private bool ContainsLinkedItem(AvrFolderNode folderNode)
		{
			// Steps from FirstChild through NextSibling and recurses into nested AvrFolderNode
			// children, so a link at any depth blocks removal. Children of other node types are
			// skipped.
			for (var node = folderNode.FirstChild; node != null; node = node.NextSibling)
			{
				if (node is AvrFileNode)
				{
					if ((node as AvrFileNode).IsLink())
					{
						return true;
					}

					if (node == this.LastChild)
					{
						break;
					}
				}
				else if (node is AvrFolderNode)
				{
                    if (this.ContainsLinkedItem(node as AvrFolderNode))
                    {
                        return true;
                    }
                }
			}

			return false;
		}

		protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
		{
			string guid = "2f423780-2df0-4fcc-83a2-538941037ae1";
			// For command 1150 in this one group, the node reports the command as supported but
			// invisible, which hides it for folders; every other command goes to the base class.
			if (cmdGroup == new Guid(guid))
			{
				if (cmd == 1150)
				{
					result |= QueryStatusResult.SUPPORTED;
					result |= QueryStatusResult.INVISIBLE;
					return VSConstants.S_OK;
				}
			}
			return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);


		}
		private bool IsCppProject()
		{
			if (this.ProjectMgr.ProjectType == "C++")
			{
				return true;
			}
			else
				return false;
		}
		#endregion
	}
}
