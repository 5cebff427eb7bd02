// Namespaces that callers import and from which they use no type.
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Properties
{
	internal static class NamespaceMarker
	{
	}
}

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.ToolChainPath
{
	internal static class NamespaceMarker
	{
	}
}
