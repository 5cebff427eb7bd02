// Namespaces that parts import and from which they use no type: each holds one internal class
// so that the import resolves.
namespace ObvaFen.Services.Build
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Network
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Tasks
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Project
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Toolchain
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Instantiation
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Framework
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}
