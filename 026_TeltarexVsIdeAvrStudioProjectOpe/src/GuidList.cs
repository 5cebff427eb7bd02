/*
 * Holds the package and command-set GUID strings; the package string feeds the package's Guid
 * attribute.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Project.OpenObjectFileForDebugging
{
    // Guids.cs
    // MUST match guids.h
    internal static class GuidList
    {
        public const string guidOpenObjectFileForDebuggingPkgString = "86f9b2c9-569b-4917-a497-a158aed27c1a";
        public const string guidOpenObjectFileForDebuggingCmdSetString = "adb2f19a-f00e-48a3-8e1c-4ac57b5aebaf";

        /// <summary>
        /// Parsed once at type initialization and used to build the menu command's CommandID.
        /// </summary>
        public static readonly Guid guidOpenObjectFileForDebuggingCmdSet = new Guid(guidOpenObjectFileForDebuggingCmdSetString);
    };
}
