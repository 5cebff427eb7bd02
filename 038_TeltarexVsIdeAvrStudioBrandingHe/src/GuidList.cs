/*
 * Holds the Help About command set GUID both as a constant string and as a parsed Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout
{
    static class GuidList
    {
        public const string guidHelpAboutCmdSetString = "fa7a09f3-f156-4ed3-a5a7-75c9c8a437c0";

        public static readonly Guid guidHelpAboutCmdSet = new Guid(guidHelpAboutCmdSetString);
    }
}
