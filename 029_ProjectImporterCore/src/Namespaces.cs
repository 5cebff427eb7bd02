// Namespaces that the project imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace Teltarex.VsIde.AvrStudio.Project.Configuration
{
    internal static class NamespaceMarker
    {
    }
}
