/*
 * Hands out breakpoint IDs from a static counter formatted as eight lowercase hex digits, so the
 * first IDs are "_bp_00000000" and "_bp_00000001".
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    internal static class DebugBpIdGenerator
    {
        private static UInt32 s_breakpointNumber;

        internal static string GenerateId()
        {
            return "_bp_" + string.Format("{0:x8}", s_breakpointNumber++);
        }
    }
}
