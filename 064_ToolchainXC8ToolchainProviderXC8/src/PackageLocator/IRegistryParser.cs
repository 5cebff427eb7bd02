/*
 * Finds installed XC8 compilers and returns them keyed by version, sorted ascending.
 */
using System.Collections.Generic;

namespace Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator
{
    public interface IRegistryParser
    {
        SortedDictionary<System.Version, XC8CompilerInfo> DiscoverInstalledXC8Toolchains();
    }
}
