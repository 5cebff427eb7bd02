namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using Teltarex.VsIde.AvrStudio.Services.TargetService;

    public sealed partial class DebugCommandsPackage
    {
        /// <summary>
        /// The memory type combo of memory window nWindow: a choice from its list is kept as the
        /// window's segment, and a query answers the segment kept.
        /// </summary>
        void OnMenuMemoryTypeCombo(object sender, EventArgs e, int nWindow, ref int currentSel)
        {
            OleMenuCmdEventArgs eventArgs = e as OleMenuCmdEventArgs;
            DebugTarget target = this.TargetServiceObj == null ? null : this.TargetServiceObj.GetCurrentTarget();
            if (eventArgs == null || target == null)
            {
                return;
            }
            List<string> segments = target.MemSegments.Concat(target.SegmentsInLaunchedFile).Select(kv => kv.Key).ToList();
            string choice = eventArgs.InValue as string;
            if (choice != null)
            {
                currentSel = segments.IndexOf(choice);
            }
            else if (eventArgs.OutValue != IntPtr.Zero)
            {
                Marshal.GetNativeVariantForObject(currentSel >= 0 && currentSel < segments.Count ? segments[currentSel] : null, eventArgs.OutValue);
            }
        }
    }
}
