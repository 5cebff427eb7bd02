/*
 * Holds the package's GUIDs as string constants, which attributes require, and parses the command
 * set and UI factory GUIDs into Guid values.
 */
using System;

namespace Teltarex.AVRStudio.Branding.SolteLio
{
    static class GuidList
    {
        public const string guidSolteLioPkgString = "ce676a9f-a45e-464a-9fa9-83fe8c9221e4";
        public const string guidSolteLioCmdSetString = "d2b4cfd1-a3db-41ba-8454-bb3a0cfdc364";
        public const string guidNotificationsWindowString = "97e95972-3f82-4fd1-b22d-adc939c53533";
        public const string guidUIFactoryString = "71feeac0-b356-4162-b9e0-cc3033fe467c";

        /// <summary>
        /// Parsed once, when the class is first used.
        /// </summary>
        public static readonly Guid guidSolteLioCmdSet = new Guid(guidSolteLioCmdSetString);
        public static readonly Guid guidUIFactory = new Guid(guidUIFactoryString);
    }
}
