// Namespaces that the converters import and from which they use no type: each holds one internal class
// so that the import resolves.
namespace AvrProjectManagement.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}
