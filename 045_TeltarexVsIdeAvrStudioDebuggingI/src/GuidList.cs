/*
 * Holds the identifier strings for the package, its toolbar command set, the tool window's
 * persisted identity and the shortcut menu command set, plus parsed Guid values for the two
 * command sets, which command IDs need as Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    static class GuidList
    {
        public const string guidIoViewPkgString = "a7d79cce-4233-4198-9846-250a7bb03f31";
        public const string guidIoViewCmdSetString = "d2cc9ea9-e6c9-448c-85cb-e8564d3d0f0f";
        public const string guidToolWindowPersistanceString = "6274e2a3-19f9-4bc0-b790-7824e0932952";
        public const string guidTWShortcutMenuCmdSetString = "B6F89004-A9EC-463E-8450-7BC8276A05DB";

        public static readonly Guid guidIoViewCmdSet = new Guid(guidIoViewCmdSetString);
        public static readonly Guid guidTWShortcutMenuCmdSet = new Guid(guidTWShortcutMenuCmdSetString);
    };
}
