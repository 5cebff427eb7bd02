/*
 * Holds the minimum and default XC8 compiler versions as version strings.
 */
namespace Toolchain.XC8ToolchainProvider.XC8Common
{
    public static class SupportedVersions
    {
        public const string minimumXC8Version = "2.20";
        public const string defaultXC8Version = "2.31";
    }
}
