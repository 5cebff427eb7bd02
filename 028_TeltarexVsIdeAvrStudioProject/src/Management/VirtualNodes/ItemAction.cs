/*
 * Choice of what to do with an item: add, remove or skip.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes
{
    public enum ItemAction
    {
        Add,
        Remove,
        Skip
    }
}
