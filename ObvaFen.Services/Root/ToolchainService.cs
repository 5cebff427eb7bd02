// The toolchain service: the installed toolchains and their packages.
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Services
{
    public interface SToolchainService
    {
    }

    public interface IToolchainService
    {
        ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName);
        ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName);
        IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName);
        IEnumerable<IToolchain> GetAllToolchains();
        IToolchain GetToolchain(string toolchainName, string packageName);
        IToolchain GetDefaultToolchain(string toolchainName);
        IToolchainPackagesManager GetPackagesManager(string toolchainName);
    }
}
