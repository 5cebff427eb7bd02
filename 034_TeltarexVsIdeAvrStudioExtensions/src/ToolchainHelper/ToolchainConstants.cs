/*
 * Holds one internal key string, Specs, whose value is libraryPrefix.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    internal static class ToolchainConstants
    {
        internal const string Specs = "libraryPrefix";
    }
}
