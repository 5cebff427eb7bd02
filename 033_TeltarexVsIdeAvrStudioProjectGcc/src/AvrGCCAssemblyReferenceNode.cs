/*
 * Represents a library reference in the solution tree, holding only a library name and directory
 * taken from a ToolchainLibrary. The copy command and removal are passed to the project when it
 * implements IReferenceManager; otherwise they do nothing. The icon shows a dangling reference
 * when the name is not among the toolchain's libraries for the project's device and the file is
 * absent on disk. Status and execution handle a few command IDs themselves and pass the rest to
 * the base node.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using System.Linq;
namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    /// <summary>
    /// Node that represents assembly reference to compiled libraries (.lib coming from framework or other project types)
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class AvrGCCAssemblyReferenceNode : ReferenceNode
    {
        /// <summary>
        /// Command IDs matched within the custom command set and the standard 2K set respectively.
        /// </summary>
        private const uint CmdIdCopyReferenceLibrary = 295;
        private const uint CmdIdProperties = 1119;

        /// <summary>
        /// Directory of the library, exposed as Url and combined with the name for the on-disk
        /// check.
        /// </summary>
        string _libraryPath;
        /// <summary>
        /// Library file name, which may lack an extension; shown as the node caption.
        /// </summary>
        string _libraryName;

        public override string Url
        {
            get { return _libraryPath; }
        }

        public override string Caption
        {
            get { return _libraryName; }
        }

        public AvrGCCAssemblyReferenceNode(ProjectNode root, ToolchainLibrary library) : 
            base(root)
        {
            InitializeProperties(library);
        }

        protected override bool CanShowDefaultIcon()
        {
            return true;
        }

        /// <summary>
        /// The copy command is reported supported and enabled; the other matched command is
        /// supported but invisible, so it is hidden on this node.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                if (cmd == CmdIdCopyReferenceLibrary)
                {
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                    return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                if (cmd == CmdIdProperties)
                {
                    result |= QueryStatusResult.INVISIBLE | QueryStatusResult.SUPPORTED;
                    return VSConstants.S_OK;
                }            
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Delete calls Remove(false), so storage is not touched. Enter and start-label-edit only
        /// raise an icon-index change and return S_OK, so the base handling for them does not run.
        /// </summary>
        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                if (cmd == (uint)VSConstants.VSStd97CmdID.Delete)
                {
                    Remove(false);
                    return VSConstants.S_OK;
                }                
            }
            else if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                if (cmd == CmdIdCopyReferenceLibrary)
                {
                    CopyLibrary();
                    return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == VsMenus.guidVsUIHierarchyWindowCmds)
            {
                if (cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey ||
                    cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_StartLabelEdit)
                {
                    this.OnPropertyChanged(this, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
                    return VSConstants.S_OK;
                }
            }
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Records name and path as the most recently copied reference, passing an empty Guid and
        /// false.
        /// </summary>
        public void CopyLibrary()
        {
            IReferenceManager referenceManager = this.ProjectMgr as IReferenceManager;
            if (referenceManager != null)
            {
                referenceManager.SetAsRecentlyCopiedReference(_libraryName, _libraryPath, default(Guid), false);
            }
        }

        /// <summary>
        /// Goes straight to the base removal, bypassing the reference-manager path of the override
        /// below.
        /// </summary>
        public void RemoveNode()
        {
            base.Remove(false);
        }

        /// <summary>
        /// Rebuilds a ToolchainLibrary from the stored name and path and asks the reference manager
        /// to remove it, passing removeFromStorage through; this override never calls base.Remove.
        /// </summary>
        public override void Remove(bool removeFromStorage)
        {
            ToolchainLibrary library = new ToolchainLibrary(_libraryName, _libraryPath);

            IReferenceManager referenceManager = this.ProjectMgr as IReferenceManager;

            if (referenceManager != null)
            {
                referenceManager.ModifyAssemblyReferences(new List<ToolchainLibrary>() { library }, LibraryAction.Remove, removeFromStorage);
            }
        }

        private void InitializeProperties(ToolchainLibrary library)
        {
            _libraryName = library.LibraryName;

            _libraryPath = library.LibraryPath;
        }

        /// <summary>
        /// Left empty: the node carries no reference data beyond the name and path set in the
        /// constructor.
        /// </summary>
        protected override void BindReferenceData()
        {
        }

        /// <summary>
        /// Example: path C:\libs and name mylib give C:\libs\mylib; if the project's library
        /// extension is ".a", the check uses C:\libs\mylib.a.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                var fileName = Path.Combine(_libraryPath, _libraryName);

                // file name might have no extension, in that case use the toolchain Library extension
                if (!Path.HasExtension(fileName))
                {
                    var extension = GetToolChainSpecificLibraryFileExtension();

                    if (!String.IsNullOrEmpty(extension))
                    {
                        fileName = Path.ChangeExtension(fileName, extension);
                    }
                }

                // IsToolchainLibrary is evaluated first, so File.Exists runs only for libraries
                // the toolchain does not supply.
                if (!IsToolchainLibrary(_libraryName) && !File.Exists(fileName))
                {
                    return (int)ImageName.DanglingReference; // use the exclamation icon for missing files
                }

                return (int)ImageName.Reference;
            }
        }

        /// <summary>
        /// Returns empty when the project is not an AvrGCCNode, which leaves the file name
        /// unchanged.
        /// </summary>
        private string GetToolChainSpecificLibraryFileExtension()
        {
            var avrGccProject = ProjectMgr as AvrGCCNode;

            if (avrGccProject != null)
            {
                return avrGccProject.GetToolchainSpecificLibraryFileExtension();
            }
            
            return String.Empty;
        }

        /// <summary>
        /// Compares the name without extension against the toolchain's supported libraries for the
        /// project's "avrdevice" property, so libm.a matches an entry "libm". Any exception is
        /// reported as a warning and counts as false, which sends ImageIndex to the file check.
        /// </summary>
        private bool IsToolchainLibrary(string _libraryName)
        {
            try
            {
                if (!(ProjectMgr is AvrGCCNode))
                {
                    return false;
                }

                string deviceName = (ProjectMgr as AvrGCCNode).GetProjectProperty("avrdevice");

                IEnumerable<string> libraries = (ProjectMgr as AvrGCCNode).GetCurrentToolchain().
                                                    GetDeviceSupportInformationProvider().
                                                         GetSupportedToolchainLibraries(deviceName);

                string libraryName = Path.GetFileNameWithoutExtension(_libraryName);

                return libraries.Contains(libraryName);
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportWarning(
                    string.Format("Failed to load {0}: {1}", _libraryName, ex.Message), ex);

                return false;
            }
        }
    }
}
