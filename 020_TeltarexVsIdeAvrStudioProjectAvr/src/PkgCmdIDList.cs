namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    /// <summary>
    /// Helper class that encapsulates all CommandIDs uses across VS Package.
    /// </summary>
    internal static class PkgCmdIDList
    {
        /// <summary>
        /// The menu command id for importing a project. It must match the id declared for the
        /// package's command table.
        /// </summary>
        public const uint cmdidImportAVR32StudioProject = 0x100;
    }
}
