/*
 * Lists the kinds of change a file can undergo: add, remove or update.
 */
namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.StudioEvents
{
    internal enum FileAction
    {
        Add,
        Remove,
        Update
    }
}
