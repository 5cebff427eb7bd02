// A namespace that callers import and from which they use no type.
namespace ObvaFen.Library.Output
{
	internal static class NamespaceMarker
	{
	}
}
