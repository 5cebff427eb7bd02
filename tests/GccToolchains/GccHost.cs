/*
 * Sets up the process-wide services the GCC and AVR assembler toolchain providers need when no IDE
 * is running. The static constructor adds System.Windows.Application, whose Current is null, to
 * PresentationFramework and points the shell's global provider at one that answers no query. Each
 * instance composes the providers' MEF exports, links the installed avr-* and arm-none-eabi-*
 * tools into a temporary bin folder, and puts toolchain and status services over DeviceHost's
 * provider. GccProject is the in-memory project that listeners read and write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;
using Tests.Device;

namespace Tests.GccToolchains
{
    /// <summary>
    /// The host of the toolchain providers: their exports composed from the providers' assemblies,
    /// the device service, and a toolchain service that finds each toolchain's package in one
    /// folder holding the installed tools under the names the providers run.
    /// </summary>
    internal sealed class GccHost : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so DeviceHost's provider is
        /// already global when the constructor captures it through GetServiceProvider.
        /// </summary>
        private readonly DeviceHost deviceHost = new DeviceHost();

        static GccHost()
        {
            // Mono has no WPF: the shell's thread check asks System.Windows.Application.Current,
            // which the PresentationFramework stand-in gets beside its Window (null: no UI thread).
            Tests.Tool.PresentationFrameworkResolver.Install();
            // The cast requires the loaded PresentationFramework to be a dynamic assembly that new
            // types can be added to; First throws if no such assembly is loaded.
            var framework = (System.Reflection.Emit.AssemblyBuilder)AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "PresentationFramework");
            // The null check keeps the same type from being defined twice in the assembly.
            if (framework.GetType("System.Windows.Application") == null)
            {
                var application = framework.DefineDynamicModule("Application").DefineType("System.Windows.Application", System.Reflection.TypeAttributes.Public);
                var current = application.DefineMethod("get_Current", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.Static | System.Reflection.MethodAttributes.SpecialName, application, Type.EmptyTypes);
                var il = current.GetILGenerator();
                // The getter's whole body loads null and returns it, so Application.Current is
                // always null.
                il.Emit(System.Reflection.Emit.OpCodes.Ldnull);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                application.DefineProperty("Current", System.Reflection.PropertyAttributes.None, application, null).SetGetMethod(current);
                // CreateType completes the type so code can load and call it.
                application.CreateType();
            }

            // No shell runs here: the global provider the packages ask is one that has no services.
            ShellGlobalProvider.Field.SetValue(null, new Microsoft.VisualStudio.Shell.ServiceProvider(new NoServices()));
        }

        public GccHost()
        {
            // There is one catalog per provider assembly: AVR GCC, ARM GCC and the AVR assembler.
            // The tests pull the factories and project listeners they export from Container.
            Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.ToolchainBase).Assembly),
                new AssemblyCatalog(typeof(Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.CompilerToolchainBase).Assembly),
                new AssemblyCatalog(typeof(Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Toolchain.AvrAssemblerToolchain).Assembly)));

            // A GUID-named parent holds bin, so Dispose can delete the whole parent without
            // touching other runs.
            ToolFolder = Path.Combine(Path.GetTempPath(), "gcc-host-" + Guid.NewGuid().ToString("N"), "bin");
            Directory.CreateDirectory(ToolFolder);
            // Each matching tool gets a symbolic link with .exe appended, for example
            // /usr/bin/avr-gcc becomes bin/avr-gcc.exe; with no matches the folder stays empty.
            foreach (string tool in Directory.GetFiles("/usr/bin", "avr-*").Concat(Directory.GetFiles("/usr/bin", "arm-none-eabi-*")))
            {
                // WaitForExit makes each link exist before the constructor moves on.
                Process.Start("ln", "-s \"" + tool + "\" \"" + Path.Combine(ToolFolder, Path.GetFileName(tool) + ".exe") + "\"").WaitForExit();
            }

            // Captured before it is replaced, so any type other than the toolchain and status
            // services falls through to DeviceHost's provider.
            IServiceProvider devices = ATServiceProvider.GetServiceProvider();
            var toolchains = new ToolchainService(this);
            ATServiceProvider.SetServiceProvider(new Provider(type => type == typeof(SToolchainService) ? toolchains
                : type == typeof(SStatusReportService) ? Status : devices.GetService(type)));
        }

        public CompositionContainer Container { get; }

        public StatusLog Status { get; } = new StatusLog();

        public string ToolFolder { get; }

        /// <summary>
        /// Each read builds a new package named "Native", like GccProject's ToolchainFlavour,
        /// rooted at ToolFolder.
        /// </summary>
        public ToolchainPackage Package => new ToolchainPackage("Native", ToolFolder, true);

        /// <summary>
        /// The toolchain as the host creates it: from the factory that supports the name, set up on
        /// the installed package.
        /// </summary>
        public T Toolchain<T>(string name) where T : class, IToolchain
        {
            // First takes the first factory whose Supported accepts the name and throws if none
            // does.
            IToolchain toolchain = Container.GetExportedValues<IToolchainFactory>().First(f => f.Supported(name)).Create(name);
            // Setup points the toolchain at the linked tools before it is cast; the cast throws
            // InvalidCastException if the toolchain does not implement T.
            toolchain.Setup(Package);
            return (T)toolchain;
        }

        public void Dispose()
        {
            // DeviceHost.Dispose sets the global provider to null, which also removes this host's
            // Provider layered on top of it.
            deviceHost.Dispose();
            Container.Dispose();
            // Deletes the GUID folder above bin along with the links in it; recursive deletion
            // removes the links themselves, not their targets in /usr/bin.
            Directory.Delete(Path.GetDirectoryName(ToolFolder), true);
        }

        /// <summary>
        /// A COM-style provider whose every query returns a null pointer and a negative HRESULT,
        /// which COM callers treat as failure.
        /// </summary>
        internal sealed class NoServices : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
        {
            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
            {
                ppvObject = IntPtr.Zero;
                return unchecked((int)0x80004002);
            }
        }


        /// <summary>
        /// Each request goes to the delegate, which picks the service by type and returns null or
        /// forwards anything it does not own.
        /// </summary>
        internal sealed class Provider : IServiceProvider
        {
            private readonly Func<Type, object> services;

            public Provider(Func<Type, object> services)
            {
                this.services = services;
            }

            public object GetService(Type serviceType) => services(serviceType);
        }

        /// <summary>
        /// Serves every request from the one host: packageName is ignored, and each call creates
        /// and sets up a fresh toolchain through GccHost.Toolchain.
        /// </summary>
        private sealed class ToolchainService : IToolchainService
        {
            private readonly GccHost host;

            public ToolchainService(GccHost host)
            {
                this.host = host;
            }

            public IToolchainPackagesManager GetPackagesManager(string toolchainName)
            {
                // The packages manager lists only the host's single package.
                return new TeltarexToolchainPackagesManager(toolchainName, new[] { host.Package });
            }

            public ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName) => host.Toolchain<ICCompilerToolchain>(toolchainName);
            public ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName) => host.Toolchain<ICppCompilerToolchain>(toolchainName);
            public IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName) => host.Toolchain<IAssemblerToolchain>(toolchainName);
            /// <summary>
            /// Listing all toolchains is not supported and throws.
            /// </summary>
            public IEnumerable<IToolchain> GetAllToolchains() => throw new NotSupportedException();
            public IToolchain GetToolchain(string toolchainName, string packageName) => host.Toolchain<IToolchain>(toolchainName);
            public IToolchain GetDefaultToolchain(string toolchainName) => host.Toolchain<IToolchain>(toolchainName);
        }
    }

    /// <summary>
    /// A project as the project system hands it to the listeners: its device, toolchain and the
    /// properties of each configuration.
    /// </summary>
    internal sealed class GccProject : IProjectHandle
    {
        /// <summary>
        /// Keys are either a plain property name or "config|name", such as
        /// "Debug|ToolchainSettings", as SetProperty builds them.
        /// </summary>
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        public GccProject(string toolchainName, Language language, string deviceName)
        {
            ToolchainName = toolchainName;
            Language = language;
            DeviceName = deviceName;
            // Stored without a configuration prefix, so GetProperty(name) finds it but
            // GetProperty(name, config) does not.
            Properties["ToolchainFlavour"] = "Native";
        }

        public string DeviceName { get; set; }
        public string ToolchainName { get; }
        public Language Language { get; }
        public string ProjectFolder => Path.GetTempPath();
        public string Name => "GccApplication";
        public BuildOutputArtifactType ArtifactType => default(BuildOutputArtifactType);

        public string GetProperty(string propertyName, string configName)
        {
            string value;
            // A missing key reads as the empty string, never null.
            return Properties.TryGetValue(configName + "|" + propertyName, out value) ? value : string.Empty;
        }

        public string GetProperty(string propertyName) => Properties.TryGetValue(propertyName, out string value) ? value : string.Empty;
        public string GetPropertyUnevaluated(string propertyName, string configName) => GetProperty(propertyName, configName);
        public string GetPropertyUnevaluated(string propertyName) => GetProperty(propertyName);
        public IEnumerable<string> GetConfigNames() => new[] { "Debug", "Release" };
        /// <summary>
        /// A null configuration stores under the plain name; any other configuration is prefixed to
        /// the name with a bar.
        /// </summary>
        public void SetProperty(string name, string value, string configuration = null) => Properties[configuration == null ? name : configuration + "|" + name] = value;
        public void SetPropertyForAllConfiguration(string name, string value) => GetConfigNames().ToList().ForEach(c => SetProperty(name, value, c));
        /// <summary>
        /// The current configuration is always Debug.
        /// </summary>
        public void SetPropertyForCurrentConfiguration(string name, string value) => SetProperty(name, value, "Debug");
        public IVsProject3 GetUnderlyingProject() => null;
        /// <summary>
        /// File operations throw NotSupportedException, and both file lists are empty.
        /// </summary>
        public void AddFile(string source, string destination, bool link, string buildSettings, string metadata, bool overwrite) => throw new NotSupportedException();
        public void AddFile(string source, string destination, bool link, string buildSettings, string metadata) => throw new NotSupportedException();
        public void AddFile(string source, string destination, bool link, string buildSettings) => throw new NotSupportedException();
        public void AddFile(string source, string destination, bool link) => throw new NotSupportedException();
        public void AddFile(string source, string destination) => throw new NotSupportedException();
        public void OpenFile(string fileName) => throw new NotSupportedException();
        public IEnumerable<string> GetFiles() => Enumerable.Empty<string>();
        public IEnumerable<string> GetAllFiles() => Enumerable.Empty<string>();
        public void RemoveFile(string fileName, bool delete) => throw new NotSupportedException();
        public void RemoveFile(string fileName) => throw new NotSupportedException();
    }
}
