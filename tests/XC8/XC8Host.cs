using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Toolchain.XC8ToolchainProvider;

namespace Tests.XC8
{
    /// <summary>
    /// The host the XC8 parts run in: a status service that keeps what is reported, and a toolchain
    /// service whose XC8 packages manager holds one package, the compiler stand-in folder, and which
    /// gives the XC8 toolchain on that package.
    /// </summary>
    internal class XC8Host : IDisposable
    {
        public readonly StatusLog Status;
        public readonly ServiceContainer Services = new ServiceContainer();

        /// <summary>
        /// The compiler's folder as make and the shell start its tools: xc8-cc.exe and xc8.exe start the
        /// compiler stand-in built beside the tests with mono (no Windows program starts by itself here),
        /// and Debian's objcopy is there as avr-objcopy.exe.
        /// </summary>
        public static readonly string CompilerFolder = ToolFolder();

        private static string ToolFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xc8-" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (string tool in new[] { "xc8-cc.exe", "xc8.exe" })
            {
                File.WriteAllText(Path.Combine(folder, tool), "#!/bin/sh\nexec mono \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xc8-cc.exe") + "\" \"$@\"\n");
                Process.Start("chmod", "+x \"" + Path.Combine(folder, tool) + "\"").WaitForExit();
            }
            Process.Start("ln", "-s /usr/bin/avr-objcopy \"" + Path.Combine(folder, "avr-objcopy.exe") + "\"").WaitForExit();
            return folder;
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
            public IToolchain GetToolchain(string toolchainName, string packageName) { return new XC8ToolchainFactory(this).Create(toolchainName); }
            public IToolchain GetDefaultToolchain(string toolchainName) { throw new NotSupportedException(); }
        }
    }
}
