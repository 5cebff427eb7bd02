// Namespaces that the part imports and from which it uses no type: each holds one internal class
// so that the import resolves.
namespace Teltarex.Avr.TargetStructure
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Services
{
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
