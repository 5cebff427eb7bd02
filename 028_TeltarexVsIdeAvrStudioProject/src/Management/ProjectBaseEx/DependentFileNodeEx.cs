using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    /// <summary>
    /// DependentFileNodeEx class to override the GetProperty method for the shortcut overlay icon
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class DependentFileNodeEx : DependentFileNode
    {
        #region Constructors
        public DependentFileNodeEx(ProjectNode root, ProjectElement element) : base(root, element) { }
        #endregion

        #region GetProperty Method
        /// <summary>
        /// Gets the properties of dependant file nodes; linked files get the shortcut overlay icon
        /// </summary>
        /// <param name="propId">Property id of the node</param>
        /// <returns>Object that represents the necessary properties. This could be an integer, a string or an IVsHierarchy, depending on the property.</returns>
        public override object GetProperty(int propId)
        {
            // Linked items, meaning items with non-empty Link metadata, get the shortcut overlay.
            // All other properties go to the base class.
            if (propId == (int)__VSHPROPID.VSHPROPID_OverlayIconIndex && IsLink())
            {
                return VSOVERLAYICON.OVERLAYICON_SHORTCUT;
            }
            return base.GetProperty(propId);
        }

        /// <summary>
        /// Gets a value indicating whether the node is a link.
        /// </summary>
        public bool IsLink()
        {
            return !String.IsNullOrEmpty(ItemNode.GetMetadata(ProjectFileConstants.Link));
        }
        /// <summary>
        /// Saves the given document and updates the project
        /// </summary>
        /// <param name="docData">A pointer to the document being renamed</param>
        /// <param name="newFilePath">The new path of the document</param>
        /// <returns></returns>
        protected override int AfterSaveItemAs(IntPtr docData, string newFilePath)
        {
            // Only the new path is checked. The project is not updated after Save As, and S_OK is
            // returned.
            if (String.IsNullOrEmpty(newFilePath))
            {
                throw new ArgumentException(SR.GetString(SR.ParameterCannotBeNullOrEmpty, CultureInfo.CurrentUICulture), "newFilePath");
            }

            return VSConstants.S_OK;
        }

        #endregion
    }
}
