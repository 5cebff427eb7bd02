/*
 * A leaf node in the project tree that stands for a file on disk. The file is reached through
 * FullFilePath, while Url and Caption show the virtual name. On construction it subscribes to
 * shell selection events and keeps the cookie, and disposing unsubscribes. Window-frame focus
 * changes between text editors are passed to the overridable EditorGotFocus hook. Double-click, or
 * the automation Open call, goes through NavigateDocument to open or activate the file and select
 * the node. Rename and delete are refused.
 */
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes {
	public abstract class AvrVirtualFileNode : HierarchyNode, IVsSelectionEvents {
		/// <summary>
		/// Zero means no live subscription. Dispose only unadvises when this is nonzero and then
		/// clears it, so a second Dispose does nothing.
		/// </summary>
		private uint _shellMonitorCookie;
		public AvrVirtualFileNode(ProjectNode root, string virtualFileNodeName)
			: base(root) {
			// Initialize memebers
			ProjectMgr = root;
			VirtualNodeName = virtualFileNodeName;
			ExcludeNodeFromScc = true;
			IVsMonitorSelection shellMonitor = GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			if (shellMonitor != null) {
				// The cookie is kept so the subscription can be undone when the node is disposed.
				shellMonitor.AdviseSelectionEvents(this, out _shellMonitorCookie);
			}
		}
		protected override void Dispose(bool disposing) {
			if (disposing && _shellMonitorCookie != 0) {
				IVsMonitorSelection shellMonitor = GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
				if (shellMonitor != null) {
					shellMonitor.UnadviseSelectionEvents(_shellMonitorCookie);
					_shellMonitorCookie = 0;
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The folder nodes set this to the data object the node was created from.
		/// </summary>
		public virtual object Tag {
			get;
			set;
		}
		/// <summary>
		/// Used for opening the file and for the properties grid. The caption does not depend on
		/// it.
		/// </summary>
		public string FullFilePath {
			get;
			set;
		}
		public override string Url {
			get {
				return VirtualNodeName;
			}
		}
		public override string Caption {
			get {
				return VirtualNodeName;
			}
		}
		public override Guid ItemTypeGuid {
			get {
				return VSConstants.GUID_ItemType_VirtualFolder;
			}
		}
		public override int MenuCommandId {
			get { return 1047; }
		}
		public override object GetIconHandle(bool open) {
			return ProjectMgr.ImageHandler.GetIconHandle((int)ProjectNode.ImageName.File);
		}
		protected override int ExcludeFromProject() {
			// Note that object extensiblity is not supported since this is not an item. 
			// It is a special folder (Home directory/References/External Folder/etc.)
			return unchecked((int)0x80040100);
		}
		public override int SetEditLabel(string label) {
			// nothing we can do the rename will not be suppored so return right away
			return VSConstants.S_OK;
		}
		protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation) {
			// Can't delete a virtual item
			return false;
		}
		public override string GetEditLabel() {
			//Do nothing
			return null;
		}
		protected override NodeProperties CreatePropertiesObject() {
			return new AvrVirtualFileNodeProperties(this);
		}
		/// <summary>
		/// Only a node with no children opens its file on the default action.
		/// </summary>
		protected override void DoDefaultAction() {
			if (FirstChild == null || LastChild == null) {
				NavigateDocument();
			}
		}
		/// <summary>
		/// If the file is already open in any view, the existing document is activated; otherwise
		/// it is opened and its window shown and focused. Both paths then select this node in
		/// Solution Explorer. Returns null when DTE is unavailable, the file does not exist, or an
		/// exception occurs; the exception is reported to the user through the status service.
		/// </summary>
		public virtual Window NavigateDocument() {
			try {
				DTE dte = global::ObvaFen.Utilities.Shell.ShellServices.DTE() as DTE;
				if (dte != null && File.Exists(FullFilePath)) {
					if (dte.ItemOperations.IsFileOpen(FullFilePath, EnvDTE.Constants.vsViewKindAny)) {
						Document openedDocument = dte.Documents.Item(FullFilePath);
						openedDocument.Activate();
						SelectNodeUiHierarchy();
						return openedDocument.ActiveWindow;
					} else {
						Window openedWindow = dte.ItemOperations.OpenFile(FullFilePath, EnvDTE.Constants.vsViewKindAny);
						openedWindow.Visible = true;
						openedWindow.SetFocus();
						SelectNodeUiHierarchy();
						return openedWindow;
					}
				}
			} catch (Exception ex) {
				string errorMesssage = "Could not open the virtual file node. " + ex.Message;
				global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatusInteractive(new global::ObvaFen.Services.Status(21500, global::ObvaFen.Services.StatusSeverity.Error, errorMesssage, ex));
			}
			return null;
		}
		/// <summary>
		/// Expands and selects this node in the Solution Explorer window. Any failure, including a
		/// missing window, is swallowed, so S_OK comes back in every case.
		/// </summary>
		protected int SelectNodeUiHierarchy() {
			try {
				// Select the hierarchy node
				IVsUIHierarchyWindow2 uiHierarchyWindow = VsShellUtilities.GetUIHierarchyWindow(ProjectMgr.Site, new Guid(ToolWindowGuids.SolutionExplorer)) as IVsUIHierarchyWindow2;
				int hr = uiHierarchyWindow.ExpandItem(ProjectMgr, ID, EXPANDFLAGS.EXPF_SelectItem);
				ErrorHandler.ThrowOnFailure(hr);
				return VSConstants.S_OK;
			} catch (Exception) {
			}
			return VSConstants.S_OK;
		}
		/// <summary>
		/// True only when the environment's TrackFileSelectionInExplorer value prints as exactly
		/// "True"; false when DTE is unavailable or the property is missing.
		/// </summary>
		protected bool GetTrackActiveItemProperty() {
			DTE dte = global::ObvaFen.Utilities.Shell.ShellServices.DTE() as DTE;
			if (dte == null) {
				return false;
			}
			Property prop = dte.Properties["Environment", "ProjectsAndSolution"].Item("TrackFileSelectionInExplorer");
			if (prop != null && prop.Value.ToString() == "True") {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Empty hook for subclasses, called from OnElementValueChanged.
		/// </summary>
		protected virtual void EditorGotFocus(string caption, string fullfilePath) { }
		/// <summary>
		/// Selection changes are acknowledged and ignored.
		/// </summary>
		public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew) {
			return VSConstants.S_OK;
		}
		/// <summary>
		/// Reacts only to window-frame changes. The new frame must report the tool frame type, and
		/// must hold a text view for its caption and document moniker to be read. The hook fires
		/// only when the old frame also held a text view and both values were found. Exceptions are
		/// swallowed and S_OK is always returned.
		/// </summary>
		public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew) {
			try {
				if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame) {
					object windowFramePropValue;
					IVsWindowFrame windowFrame = varValueNew as IVsWindowFrame;
					if (windowFrame != null) {
						windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_Type, out windowFramePropValue);
						if ((int)windowFramePropValue == (int)__WindowFrameTypeFlags.WINDOWFRAMETYPE_Tool) {
							bool isTextView = VsShellUtilities.GetTextView(windowFrame) != null;
							object captionObject = null;
							object filePathObject = null;
							if (isTextView) {
								windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out captionObject);
								windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out filePathObject);
							}
							IVsWindowFrame oldWindowFrame = varValueOld as IVsWindowFrame;
							if (oldWindowFrame != null && VsShellUtilities.GetTextView(oldWindowFrame) != null) {
								if (captionObject != null && filePathObject != null) {
									EditorGotFocus(captionObject.ToString(), filePathObject.ToString());
								}
							}
						}
					}
				}
			} catch (Exception) {
			}
			return VSConstants.S_OK;
		}
		/// <summary>
		/// Command UI context changes are acknowledged and ignored.
		/// </summary>
		public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive) {
			return VSConstants.S_OK;
		}
	}
}
