/*
 * Holds the package and command-set GUID strings used for registration, and the command-set GUID
 * parsed once into a Guid value.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService
{
    static class GuidList
    {
        public const string guidNotificationServicePkgString = "3831e119-1bdd-42f3-b215-30c493d48b81";
        public const string guidNotificationServiceCmdSetString = "c9549db2-5de8-45bf-98bf-a1745934aa3f";

        public static readonly Guid guidNotificationServiceCmdSet = new Guid(guidNotificationServiceCmdSetString);
    };
}
