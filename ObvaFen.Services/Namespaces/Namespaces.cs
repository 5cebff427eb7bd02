// Namespaces that parts import and from which they use no type: each holds one internal class
// so that the import resolves.
namespace ObvaFen.Utils
{
    /// <summary>
    /// Empty and static, the class offers no members or instances; only the namespace it declares
    /// matters, so it must stay while a file imports ObvaFen.Utils and no other type lives there.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Toolchain.Interfaces
{
    /// <summary>
    /// Every marker has the same name, and they don't clash because each sits in its own namespace;
    /// a further import is covered by copying a block under the new namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.UI.Wizard.ViewModels
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Utilities.Template
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Utilities.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Utilities.ToolchainAccessService
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.Tracing
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Services.SystemManager.SystemConfig
{
    /// <summary>
    /// A nested namespace needs its own marker, because a type in a parent namespace does not
    /// declare its child namespaces.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Tuples
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Properties
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Display
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Capabilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Attributes
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Toolchain.Gcc
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.Extensibility.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace ObvaFen.LanguageServices
{
    internal static class NamespaceMarker
    {
    }
}

namespace XMLProjectProvider
{
    /// <summary>
    /// XMLProjectProvider is a top-level namespace outside ObvaFen, and its marker works the same
    /// way.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
