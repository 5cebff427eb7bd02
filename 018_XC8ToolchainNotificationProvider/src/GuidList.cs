/*
 * Holds the package and command-set GUIDs as strings for attribute use, plus the command set
 * parsed once into a Guid.
 */
using System;

namespace XC8ToolchainNotificationProvider
{
    static class GuidList
    {
        public const string guidXC8NotificationProviderPkgString = "211abf1c-2cf2-453c-b356-7760ae31c8ca";
        public const string guidXC8NotificationProviderCmdSetString = "b2f8a3aa-17ff-42f6-93a5-a4d3b31e7cc4";

        public static readonly Guid guidXC8NotificationProviderCmdSet = new Guid(guidXC8NotificationProviderCmdSetString);
    };
}
