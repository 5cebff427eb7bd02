// Namespaces that the view imports and from which it uses nothing: markers so that the imports resolve.
namespace Teltarex.VsIde.AvrStudio.Debugging.IoView.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView.Services
{
    internal static class NamespaceMarker
    {
    }
}
