// A namespace that callers import and from which they use no type.
namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc.Compiler
{
	internal static class NamespaceMarker
	{
	}
}
