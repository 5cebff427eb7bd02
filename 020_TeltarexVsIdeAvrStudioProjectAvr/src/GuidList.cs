using System;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    static class GuidList
    {
        /// <summary>
        /// Must match the package and command set identifiers in the command table resource.
        /// </summary>
        public const string guidAvr32StudioProjectImporterPkgString = "0d6da479-c835-42ee-9f1a-a233944b5dd9";
        public const string guidAvr32StudioProjectImporterCmdSetString = "54eec371-b8bb-4f5d-9eac-fc80706188c0";

        public static readonly Guid guidAvr32StudioProjectImporterCmdSet = new Guid(guidAvr32StudioProjectImporterCmdSetString);
    };
}
