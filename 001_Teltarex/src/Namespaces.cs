// Namespaces that files of this part import and from which they use no type.
namespace Teltarex.AvrGCCLanguage.Lexer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.AvrGCCLanguage.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Language.Services.AvrGCCLanguage
{
    internal static class NamespaceMarker
    {
    }
}
