// Namespace that the studio events import and from which they use no type: it holds one internal
// class so that the import resolves.
namespace Toolchain.XC8ToolchainProvider.ToolchainLogic
{
    internal static class NamespaceMarker
    {
    }
}
