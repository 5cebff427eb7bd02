/*
 * Package and command set GUIDs as strings, with the command set also parsed into a Guid; the
 * package string equals PackManagerServicePackage's Guid attribute.
 */
using System;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal static class GuidList
    {
        public const string guidPackManagerServicePkgString  = "8f916c42-6271-4756-99f1-e35b13262951";
        public const string guidPackManagerServiceCmdSetString  = "42758177-78ce-499d-90a0-042ae184c709";

        public static readonly Guid guidPackManagerServiceCmdSet = new Guid(guidPackManagerServiceCmdSetString);
    }
}
