/*
 * Keeps the package, command-set and options GUIDs as string constants, and also parses the
 * command-set one into a Guid value.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{

    // ReSharper disable once InconsistentNaming
    internal static class GuidList
    {
        // ReSharper disable InconsistentNaming
        public const string guidToolServicePkgString = "ad6d263d-0182-455b-a746-32a8d3a1da72";
        public const string guidToolServiceCmdSetString = "4e5dbfd9-cacb-432b-9dab-621d439e6fb3";
        public const string guidToolServiceOptions = "C58FC8D3-99ED-4EBE-A1D3-5233F0B64FE6";

        /// <summary>
        /// Parsed from the string constant when the class initializes.
        /// </summary>
        public static readonly Guid guidToolServiceCmdSet = new Guid(guidToolServiceCmdSetString);
        // ReSharper restore InconsistentNaming
    }
}
