// Sub-namespaces that the breakpoint row view model imports and from which it uses nothing: markers so that the imports resolve.
namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.ToolWindow
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.ViewModel
{
    internal static class NamespaceMarker
    {
    }
}
