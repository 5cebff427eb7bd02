// Wraps a heavy piece of UI work: when it ends, the garbage it left is collected and finalized, so
// the next window starts with the memory given back.
using System;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public sealed class MemoryPressureReliever : IDisposable
    {
        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
