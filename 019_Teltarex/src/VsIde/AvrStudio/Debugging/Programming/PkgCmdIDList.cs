namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Helper class that encapsulates all CommandIDs uses across VS Package.
    /// </summary>
    internal static class PkgCmdIDList
    {
        /// <summary>
        /// The menu command id that shows the programming dialog. It must match the id declared for the
        /// package's command table.
        /// </summary>
        public const uint cmdidDeviceProgramming = 0x100;
    }
}
