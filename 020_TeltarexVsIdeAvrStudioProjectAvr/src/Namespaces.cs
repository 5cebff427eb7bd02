// Namespaces that the importer imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace ProjectImporter.Core.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
