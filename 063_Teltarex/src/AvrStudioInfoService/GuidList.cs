using System;

namespace Teltarex.AvrStudioInfoService
{
    /// <summary>
    /// Helper class that stores all GUIDs used across various projects.
    /// </summary>
    internal static class GuidList
    {
        /// <summary>
        /// Must match the Guid attribute on the package class, which the shell uses to identify the
        /// package.
        /// </summary>
        public const string guidstudioServicesImplPkgString = "c7b351fc-d354-4798-8a1a-9969c451bc78";
        public const string guidstudioServicesImplCmdSetString = "1150895b-3f90-4562-9ea8-86c30524a12c";

        public static readonly Guid guidstudioServicesImplCmdSet = new Guid(guidstudioServicesImplCmdSetString);
    };
}
