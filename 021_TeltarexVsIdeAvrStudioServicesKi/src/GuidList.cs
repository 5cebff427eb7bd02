/*
 * Holds the GUID strings that register the package and its command set, plus the command-set GUID
 * parsed once into a Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService
{
    static class GuidList
    {
        public const string guidKitCommunicationServicePkgString = "8DCCCCF5-2EB7-4B73-A37A-F82949EFDEB9";
        public const string guidKitCommunicationServiceCmdSetString = "8A6E1B46-EE13-4EF4-89FD-DE2D7499BD8C";

        public static readonly Guid guidKitCommunicationServiceCmdSet = new Guid(guidKitCommunicationServiceCmdSetString);        
    }
}
