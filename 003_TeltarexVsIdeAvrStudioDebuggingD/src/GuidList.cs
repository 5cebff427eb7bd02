/*
 * Holds the GUID strings of the debug commands package and its command set, the latter also parsed
 * once into a Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
    /// <summary>
    /// The package's command set.
    /// </summary>
    static class GuidList
    {
        public const string guidDebugCommandsPkgString = "313c9f1f-c32b-4096-b95a-a25cee0c7f51";
        public const string guidDebugCommandsCmdSetString = "6d0a3c1e-8f42-4b9e-a1d7-2c5e9b3f4a60";

        public static readonly Guid guidDebugCommandsCmdSet = new Guid(guidDebugCommandsCmdSetString);
    };
}
