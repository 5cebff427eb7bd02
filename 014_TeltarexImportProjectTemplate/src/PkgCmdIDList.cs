/*
 * Holds the numeric ID of the import command within the command set.
 */
namespace Teltarex.ImportProjectTemplate
{
    static class PkgCmdIDList
    {
        public const uint cmdidImportProjectTemplate = 0x100;
    };
}
