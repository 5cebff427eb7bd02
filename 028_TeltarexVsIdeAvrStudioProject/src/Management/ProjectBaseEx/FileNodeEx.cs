/*
 * Project tree file node that treats any item with non-empty "Link" metadata as a link. Links get
 * a shortcut overlay icon, have Cut, Copy, Paste and Rename hidden, and offer no editable label.
 * Files with a ".pdf" extension open through an ExternalDocumentManager; all other queries go to
 * the base FileNode.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using VsCommands = Microsoft.VisualStudio.VSConstants.VSStd97CmdID;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
	[CLSCompliant(false), ComVisible(true)]
	public class FileNodeEx : Microsoft.VisualStudio.Project.FileNode
	{
		public FileNodeEx(ProjectNode root, ProjectElement element)
			: base(root, element)
		{ }

		public override object GetProperty(int propId)
		{
			// Only the overlay icon query is intercepted, and only for links; non-link nodes and
			// every other property id fall through to the base.
			if (propId == (int)__VSHPROPID.VSHPROPID_OverlayIconIndex)
			{
				if (IsLink())
				{
					return VSOVERLAYICON.OVERLAYICON_SHORTCUT;
				}
			}
			return base.GetProperty(propId);
		}

		public bool IsLink()
		{
			// Missing and empty Link metadata both count as "not a link".
			return !String.IsNullOrEmpty(this.ItemNode.GetMetadata("Link"));
		}

		protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
		{
			if (cmdGroup == VsMenus.guidStandardCommandSet97)
			{
				VsCommands cmdType = (VsCommands)cmd;
				switch (cmdType)
				{
					case VsCommands.Cut:
					case VsCommands.Copy:
					case VsCommands.Paste:
					case VsCommands.Rename:
						// Flags are OR-ed into the caller's result: links get INVISIBLE, other
						// files SUPPORTED and ENABLED. Returning S_OK here keeps the base from
						// also handling these four commands.
						result |= (this.IsLink()) ? QueryStatusResult.INVISIBLE : (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
						return VSConstants.S_OK;

				}
			}
			return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
		}

		public override string GetEditLabel()
		{
			if (!this.IsLink())
			{
				return base.GetEditLabel();
			}
			// Links return null rather than the base label.
			return null;
		}

		protected override int AfterSaveItemAs(IntPtr docData, string newFilePath)
		{
			if (String.IsNullOrEmpty(newFilePath))
			{
				// Null or empty paths throw; any other path reports success without calling the
				// base.
				throw new ArgumentException(SR.GetString(SR.ParameterCannotBeNullOrEmpty, CultureInfo.CurrentUICulture), "newFilePath");
			}

			return VSConstants.S_OK;
		}

		protected internal override DocumentManager GetDocumentManager()
		{
			// Lower-casing lets ".PDF" match as well. The null-conditional keeps a null extension
			// from throwing, and null never equals ".pdf".
			string fileExtension = Path.GetExtension(GetMkDocument())?.ToLower();
			if (fileExtension == ".pdf")
			{
				return new ExternalDocumentManager(this);
			}

			return base.GetDocumentManager();
		}
	}
}
