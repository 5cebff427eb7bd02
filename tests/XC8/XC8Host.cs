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

        internal class StatusLog : IStatusReportService, SStatusReportService
        {
            public readonly List<string> Messages = new List<string>();

            private void Add(string message)
            {
                lock (Messages)
                {
                    Messages.Add(message);
                }
            }

            public void ReportStatus(IStatus status) { Add(status.Message); }
            public void ReportStatus(IStatus status, string panelName) { Add(status.Message); }
            public void ReportStatusInteractive(IStatus status) { Add(status.Message); }
            public void ReportStatusInteractive(IStatus status, Window owner) { Add(status.Message); }
            public void WriteOutputWindow(string outputText) { Add(outputText); }
            public void WriteOutputWindow(string outputText, string panelName) { Add(outputText); }
            public void WriteOutputWindow(string outputText, string panelName, StatusSeverity severity) { Add(outputText); }
            public void ReportError(string message) { Add(message); }
            public void ReportError(int componentId, string message) { Add(message); }
            public void ReportError(string message, Exception ex) { Add(message); }
            public void ReportError(int componentId, string message, Exception ex) { Add(message); }
            public void ReportWarning(string message) { Add(message); }
            public void ReportWarning(int componentId, string message) { Add(message); }
            public void ReportWarning(string message, Exception ex) { Add(message); }
            public void ReportWarning(int componentId, string message, Exception ex) { Add(message); }
            public void ReportInformation(string message) { Add(message); }
            public void ReportInformation(int componentId, string message) { Add(message); }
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
