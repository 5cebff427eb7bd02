// A namespace that the part's files import and from which they use no type: it holds one internal
// class so that the import resolves.
namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}
