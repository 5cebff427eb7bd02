using System.Collections.Generic;

using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.StudioEvents;

using ObvaFen.Services.Device;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC
{
    /// <summary>
    /// Supplies the toolchain packages that match a given toolchain name.
    /// </summary>
    public interface IPackagesLocator
    {
        /// <summary>
        /// Get the requested toolchains that the extension provides.
        /// </summary>
        /// <param name="toolchainName">parameter to specify the project toolchain name</param>
        /// <returns>Specified toolchain.</returns>
        IEnumerable<ToolchainPackage> GetPackages(string toolchainName);

    }
}
