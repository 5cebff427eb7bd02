namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout
{
    static class PkgCmdIDList
    {
        // Define the list of a menu IDs this package implements.
        public const uint cmdidHelpAbout = 0x100;
        /// <summary>
        /// Typed int, while cmdidHelpAbout is uint and needs a cast when building its CommandID.
        /// </summary>
        public const int cmdidViewHelp = 0x101;
    }
}
