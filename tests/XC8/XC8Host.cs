using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Windows;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace Tests.XC8
{
    /// <summary>
    /// The host the XC8 parts run in: a status service that keeps what is reported, and a toolchain
    /// service whose XC8 packages manager holds one package, the compiler stand-in folder.
    /// </summary>
    internal class XC8Host : IDisposable
    {
        public readonly StatusLog Status;
        public readonly ServiceContainer Services = new ServiceContainer();

        /// <summary>
        /// The folder of the compiler stand-in, copied beside the tests as xc8-cc.exe and xc8.exe.
        /// </summary>
        public static string CompilerFolder
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                string version = Path.Combine(folder, "xc8.exe");
                if (!File.Exists(version))
                {
                    File.Copy(Path.Combine(folder, "xc8-cc.exe"), version);
                }
                return folder;
            }
        }

        public static readonly ToolchainPackage Package = new ToolchainPackage("XC8_2.31", CompilerFolder, true);

        public XC8Host()
        {
            Tests.Tool.PresentationFrameworkResolver.Install();
            Status = NewStatusLog();
            Services.AddService(typeof(SStatusReportService), Status);
            Services.AddService(typeof(SToolchainService), new Toolchains());
            ATServiceProvider.SetServiceProvider(Services);
        }

        // Kept apart so that the resolver is in place before the status type, which names a WPF window, loads.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StatusLog NewStatusLog()
        {
            return new StatusLog();
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
        }



        internal class Toolchains : IToolchainService, SToolchainService, IToolchainPackagesManager
        {
            public IToolchainPackagesManager GetPackagesManager(string toolchainName) { return this; }
            public ToolchainPackage DefaultPackage { get { return Package; } }
            public ToolchainPackage Find(string packageName) { return Package; }
            public IEnumerable<ToolchainPackage> GetInstalledPackages() { return new[] { Package }; }
            public void Add(ToolchainPackage package) { throw new NotSupportedException(); }
            public void Delete(string packageName) { throw new NotSupportedException(); }
            public void Modify(ToolchainPackage old, ToolchainPackage current) { throw new NotSupportedException(); }
            public void SetDefault(string packageName) { throw new NotSupportedException(); }
            public event EventHandler<PackageChangedEventArgs> ToolchainPackageChanged { add { } remove { } }
            public ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName) { throw new NotSupportedException(); }
            public ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName) { throw new NotSupportedException(); }
            public IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName) { throw new NotSupportedException(); }
            public IEnumerable<IToolchain> GetAllToolchains() { throw new NotSupportedException(); }
            public IToolchain GetToolchain(string toolchainName, string packageName) { throw new NotSupportedException(); }
            public IToolchain GetDefaultToolchain(string toolchainName) { throw new NotSupportedException(); }
        }
    }
}
