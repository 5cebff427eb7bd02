// The toolchain service: the installed toolchains and their packages.
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    /// <summary>
    /// This member-less interface is only the Guid key for the toolchain service.
    /// </summary>
    [Guid("140c9368-c9b5-420a-810e-d8b355898365")]
    public interface SToolchainService
    {
    }

    public interface IToolchainService
    {
        /// <summary>
        /// Every lookup except GetAllToolchains, GetDefaultToolchain and GetPackagesManager needs
        /// both a toolchain name and a package name. ProjectHandleExtensions gets the package name
        /// from GetPackagesManager(...).DefaultPackage.
        /// </summary>
        ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName);
        ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName);
        IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName);
        IEnumerable<IToolchain> GetAllToolchains();
        IToolchain GetToolchain(string toolchainName, string packageName);
        IToolchain GetDefaultToolchain(string toolchainName);
        IToolchainPackagesManager GetPackagesManager(string toolchainName);
    }
}
