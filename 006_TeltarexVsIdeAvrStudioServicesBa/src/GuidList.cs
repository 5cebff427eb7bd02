/*
 * Constant identifiers used to register the package and its command set with the shell.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    static internal class GuidList
    {
        public const string GuidBackendServicePkgString = "c3e0b2ed-616b-47dd-9b53-b6bde9344e4c";
        public const string GuidBackendServiceCmdSetString = "e6ec8fdc-871a-4ed3-902b-36b5837502d1";
        /// <summary>
        /// Same value as the Guid attribute on BackendServiceOptions.
        /// </summary>
        public const string GuidBackendServiceOptions = "283C2644-4092-49F9-836C-EE848BFD13FF";

        public static readonly Guid GuidBackendServiceCmdSet = new Guid(GuidBackendServiceCmdSetString);
    };
}
