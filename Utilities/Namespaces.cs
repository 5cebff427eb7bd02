// Namespaces that parts import and from which they use no type: each holds one internal class
// so that the import resolves.
namespace Teltarex.VsIde.AvrStudio.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.ObvaFen.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
