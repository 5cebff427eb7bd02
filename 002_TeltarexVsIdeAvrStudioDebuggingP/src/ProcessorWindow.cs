/*
 * Tool window pane titled "Processor Status" whose content is a ProcessorView built around this
 * pane, and which hands out the menu command service it gets from its service provider.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// Tool window that hosts the processor view.
    /// </summary>
    [Guid(GuidList.guidProcessorWindowString)]
    public class ProcessorWindow : ToolWindowPane
    {
        public ProcessorWindow() : base(null)
        {
            Caption = "Processor Status";
            Content = new ProcessorView(this);
        }

        internal OleMenuCommandService MenuCommandService
        {
            // Null when the service is missing or is not an OleMenuCommandService, because of the
            // as cast.
            get { return GetService(typeof(IMenuCommandService)) as OleMenuCommandService; }
        }
    }
}
