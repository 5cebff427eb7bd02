// A namespace that the tool menu imports and from which it uses nothing: a marker so that the import resolves.
namespace Teltarex.VsIde.AvrStudio.Debugging.TargetService
{
    internal static class NamespaceMarker
    {
    }
}
