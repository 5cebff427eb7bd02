// Namespaces that the part imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace ProjectImporter.Core.Frameworks.CodeVision
{
    internal static class NamespaceMarker
    {
    }
}

namespace ProjectImporter.Core.Frameworks.IAR
{
    internal static class NamespaceMarker
    {
    }
}

namespace ProjectImporter.Core.Frameworks.ObvaFen
{
    internal static class NamespaceMarker
    {
    }
}

namespace ProjectImporter.Core.Frameworks.ObvaFen42
{
    internal static class NamespaceMarker
    {
    }
}

namespace ProjectImporter.Core.Exceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace ProjectImporter.Core.PlatformSettings
{
    internal static class NamespaceMarker
    {
    }
}
