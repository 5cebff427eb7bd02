// Namespaces and the class that GuidList imports and from which it uses nothing: markers so that the imports resolve.
namespace Teltarex.VsIde.Twine.Interop.LiveWatch
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Discovery.Debugger
{
    internal static class NamespaceMarker
    {
    }
}

namespace DalmeRio.LiveWatch
{
    internal static class Data
    {
    }
}
