/*
 * Exposes the project that a parser builds, through a get-only property.
 */
namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    public interface IGCCProjectFileParser
    {
        IGCCProject GCCProject
        {
            get; 
        }
    }
}
