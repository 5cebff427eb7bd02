/*
 * Holds the GUID strings the processor view package, its context-menu command set and its tool
 * window are registered under, with the command set also parsed into a Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    static class GuidList
    {
        public const string guidProcessorViewPkgString = "0b5bd3a7-4b79-4f2e-9a34-0e0f4d8c2a61";
        public const string guidContextMenuCmdSetString = "5d2f6c8e-91a4-4c53-b7de-2f0a6e4b1c37";
        public const string guidProcessorWindowString = "c6e1a2b4-7d38-4f95-8e0c-3b9f1d2a7e54";

        public static readonly Guid guidContextMenuCmdSet = new Guid(guidContextMenuCmdSetString);
    }
}
