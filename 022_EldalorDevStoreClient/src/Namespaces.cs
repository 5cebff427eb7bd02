// Namespaces that the client imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace Eldalor.DevStore.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Eldalor.DevStore.Contracts.Payload
{
    internal static class NamespaceMarker
    {
    }
}
