using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    /// <summary>
    /// This SelectionListener as the name implies listens for selection change events.
    /// </summary>
    public class SelectionElementValueChangedListener : SelectionListener
    {
        #region fields
        private readonly ProjectNode projMgr; // The project manager object instance we care about
        #endregion

        #region ctors
        /// <summary>
        /// constructor for the SelectionListener
        /// </summary>
        /// <param name="serviceProvider">A service provider object.</param>
        /// <param name="proj">The current project instance</param>
        public SelectionElementValueChangedListener(ServiceProvider serviceProvider, ProjectNode proj)
            : base(serviceProvider)
        {
            projMgr = proj;
        }
        #endregion

        #region overridden methods
        public override int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            int hr = VSConstants.S_OK;

            // when user changes active document, run the generator for the previous document
            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                IVsWindowFrame oldFrame;

                oldFrame = varValueOld as IVsWindowFrame;
                if (oldFrame != null)
                {
                    object var;
                    hr = oldFrame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out var);
                    if (ErrorHandler.Succeeded(hr))
                    {
                        uint itemid;
                        // The result of the parse is not checked. An unknown document gives an
                        // itemid whose node is not an AssemblerFileNode, so nothing runs.
                        hr = projMgr.ParseCanonicalName((string)var, out itemid);

                        AssemblerFileNode node = projMgr.NodeFromItemId(itemid) as AssemblerFileNode;
                        if (node != null)
                        {
                            node.RunGenerator();
                        }
                    }
                }
            }

            // Returns the HRESULT of the last call made: the GetProperty failure, or the parse
            // result.
            return hr;
        }
        #endregion

    }
}
