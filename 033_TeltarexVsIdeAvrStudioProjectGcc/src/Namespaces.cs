// Namespaces that the part imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace Teltarex.Avr.TargetStructure
{
    /// <summary>
    /// Each marker is empty, internal and static, so it adds no member and nothing visible outside
    /// the assembly. The same class name repeats without conflict because every copy sits in its
    /// own namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Services
{
    /// <summary>
    /// Deleting a marker makes the matching using directive a compile error, unless a referenced
    /// assembly also declares that namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Configurations.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Wizards
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.DebugDialogs
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.GccBridge
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.Exceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.CDT.Utility
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Properties
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.DataCallbacks
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.CodeModel.DataCallbacks
{
    /// <summary>
    /// A new import of an otherwise empty namespace needs one more block of this shape.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
