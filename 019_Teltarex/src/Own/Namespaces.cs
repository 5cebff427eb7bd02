// Namespaces that the part imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace Teltarex.VsIde.AvrStudio.FirmwareUpgradeService.DeviceKit
{
    /// <summary>
    /// Internal and static with no members, so the class cannot be instantiated and is not visible
    /// outside its assembly.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.ToolService.AVRISP
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.ToolService.AVRISPMKII
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.ToolService.DragonEdbg
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.ToolService.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Programming.DataModel
{
    /// <summary>
    /// It adds nothing to the part's public surface and has no behavior, so any of these markers
    /// can be removed once its namespace holds a real type.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.DeviceInfo
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.PackManager.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService.DeviceInfo
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService.UniCfg
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming.ProgrammingDataServices
{
    /// <summary>
    /// The same class name in each namespace does not clash, because each class's full name
    /// includes its namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
