using System;

namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider
{
    /// <summary>
    /// Helper class that exposes all GUIDs used across VS Package.
    /// </summary>
    internal static class GuidList
    {
        /// <summary>
        /// Must match the Guid attribute on the package class.
        /// </summary>
        public const string guidCoreNotificationProviderPkgString    = "a419cdab-9094-46ae-9b79-364b127f7c3d";
        /// <summary>
        /// Command set identifier, also exposed below as a Guid.
        /// </summary>
        public const string guidCoreNotificationProviderCmdSetString = "1d295316-535b-48fa-a2cb-4c58e21fb3a6";

        public static readonly Guid guidCoreNotificationProviderCmdSet = new Guid(guidCoreNotificationProviderCmdSetString);
    }
}
