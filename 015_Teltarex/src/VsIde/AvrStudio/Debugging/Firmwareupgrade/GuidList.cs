/*
 * Holds the package GUID string used by the package's Guid attribute and a command-set GUID in
 * string and parsed form.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade
{
    static class GuidList
    {
        public const string guidFirmwareUpgradePkgString = "6fa2daa2-2389-41ba-bd75-6f1a414bff1b";

        public const string guidFirmwareUpgradeCmdSetString = "526b20cd-3c6f-467d-9f8e-0de23c27b1cb";
        public static readonly Guid guidFirmwareUpgradeCmdSet = new Guid(guidFirmwareUpgradeCmdSetString);
    };
}
