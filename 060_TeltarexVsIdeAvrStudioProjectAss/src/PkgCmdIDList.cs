namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    /// <summary>
    /// Command IDs for project item menu commands; they must match the command table entries.
    /// </summary>
    static class PkgCmdIDList
    {
        public const uint cmdRemoveFile = 0x101;
        public const uint cmdSetEntryFile = 0x100;
        public const uint cmdRemoveFolder = 0x103;
        public const uint cmdDeleteFolder = 0x104;
    };
}
