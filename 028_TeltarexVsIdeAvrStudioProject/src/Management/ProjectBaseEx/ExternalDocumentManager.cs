using System;
using System.Diagnostics;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    /// <summary>
    /// Manages opening of external document.
    /// </summary>
    class ExternalDocumentManager : FileDocumentManager
    {
        #region ctors
        public ExternalDocumentManager(Microsoft.VisualStudio.Project.FileNode node) : base(node)
        {
        }
        #endregion

        #region overridden methods
        /// <summary>
        /// Opens the item with its associated external application
        /// </summary>
        /// <param name="newFile">A Boolean value.</param>
        /// <param name="openWith">A Boolean value.</param>
        /// <param name="logicalView">A GUID to the logicalView.</param>
        /// <param name="docDataExisting">An IntPtr to the docDataExisting.</param>
        /// <param name="windowFrame">An IVsWindowFrame.</param>
        /// <param name="windowFrameAction">A WindowFrameShowAction.</param>
        /// <returns>S_OK, or E_INVALIDARG if the file does not exist.</returns>
        public override int Open(bool newFile, bool openWith, ref Guid logicalView, IntPtr docDataExisting, out Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame windowFrame,
            WindowFrameShowAction windowFrameAction)
        {
            windowFrame = null;

            // 0x80070057 is E_INVALIDARG, returned when the file is missing. No window frame is
            // ever created, because the file is opened with its associated external application.
            if (!File.Exists(GetFullPathForDocument()))
            {
                return unchecked((int)0x80070057);
            }

            // Process.Start uses the shell association, so a file type with no associated program
            // throws here.
            Process.Start(GetFullPathForDocument());

            return VSConstants.S_OK;
        }
        #endregion

    }// End of Class
}
