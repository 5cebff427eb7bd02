/*
 * Holds the package, command set and tool window GUIDs as strings. The tool window string equals
 * the Guid attribute on DataBreakpointToolWindow.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    static class GuidList
    {
        public const string guidDataBreakpointPkgString = "9283e3ce-2d09-4332-9ccf-0aa38cfa7748";
        public const string guidDataBreakpointCmdSetString = "bb28e996-5b06-4741-920e-4e7bde994d69";
        public const string guidToolWindowPersistanceString = "b80cea6a-00f7-4f7c-960f-165d1e5192b5";

        public static readonly Guid guidDataBreakpointCmdSet = new Guid(guidDataBreakpointCmdSetString);
    };
}
