/*
 * Holds the package, command-set and tool-window persistence GUID strings for the registration
 * attributes, plus the parsed command-set Guid used for CommandIDs.
 */
using System;

namespace Teltarex.ComponentManagerUI
{
    internal static class GuidList
    {
        public const string guidComponentManagerUIPkgString = "64d488c2-48a0-4344-ab79-9a29f421898f";
        public const string guidComponentManagerUICmdSetString = "abe314b0-47cd-4ad7-b283-5be0b8d32133";
        public const string guidToolWindowPersistanceString = "8a2315bb-60e7-4476-ba9b-328ce6b8a3ef";

        public static readonly Guid guidComponentManagerUICmdSet = new Guid(guidComponentManagerUICmdSetString);
    }
}
