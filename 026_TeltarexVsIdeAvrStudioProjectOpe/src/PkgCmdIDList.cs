/*
 * Menu command ID, combined with the command-set GUID into a CommandID.
 */
namespace Teltarex.VsIde.AvrStudio.Project.OpenObjectFileForDebugging
{
    static class PkgCmdIDList
    {
        public const uint cmdidOpenObjFileForDebugging = 0x100;
    };
}
