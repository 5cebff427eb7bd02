using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    /// <summary>
    /// Disables execute Browse option in the Reference node of the project tree.
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class ComReferenceNodeEx : ComReferenceNode
    {
        #region Constructors
        /// <summary>
        /// Wraps the base COM reference node only to hide command 1119 in QueryStatusOnNode.
        /// </summary>
        public ComReferenceNodeEx(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        /// <summary>
        /// Constructor for the ReferenceNode
        /// </summary>
        /// <param name="root"></param>
        /// <param name="selectorData"></param>
        public ComReferenceNodeEx(ProjectNode root, VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null) : base(root, selectorData, wrapperTool)
        {
        }

        #endregion

        #region overridden methods
        /// <summary>
        /// Disables support for executing Browse option in the Reference tree
        /// </summary>
        /// <param name="cmdGroup">The guid associated with the command</param>
        /// <param name="cmd">The command being queried</param>
        /// <param name="pCmdText">Pointer to an OLECMDTEXT structure</param>
        /// <param name="result">In this node type, this parameter is ignored</param>
        /// <returns>S_OK if the node supports the command, OLECMDERR_E_NOTSUPPORTED otherwise.</returns>
        protected override int QueryStatusOnNode(System.Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                // The same hiding as for assembly references: command 1119 in the 2K set is
                // reported supported and invisible.
                if (cmd == 1119)
                {
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                    return VSConstants.S_OK;
                }
            }
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }
        #endregion
    }
}
