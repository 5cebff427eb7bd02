// Namespaces that the project imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace Teltarex.VsIde.Builder
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.Build.Editor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.CustomTool
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Serializers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Toolchain.Migration
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Utility
{
    internal static class NamespaceMarker
    {
    }
}

namespace AvrStudioServiceImpl
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.VisualStudio.Package
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.VSHelp
{
    internal static class NamespaceMarker
    {
    }
}
