using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Teltarex.VsIde.AvrStudio.Services.BackendService;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using Tests.Device;
using Tests.GccToolchains;
using Tests.TargetService;

namespace Tests.Programming
{
    /// <summary>
    /// The services the programming dialog runs on: the target service on a back-end stand-in (its
    /// tool's and the bundled firmware revisions given), the device service and a status log.
    /// </summary>
    internal sealed class ProgrammingHost : IDisposable
    {
        public readonly Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService Targets;
        public readonly StatusLog Status = new StatusLog();
        private readonly Process process;

        static ProgrammingHost()
        {
            // The WPF dialog's type can't load; once its load has failed, the runtime compiles the logic's
            // calls on the dialog, which the logic skips without one.
            try
            {
                new ProgrammingLogic().SetGuiInWorkMode();
            }
            catch (TypeLoadException)
            {
            }
        }

        public ProgrammingHost(string firmware = "1.0/1.0", params PackDeviceInfo[] extraDevices)
        {
            ushort port = BackendFixture.FreePort();
            process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "atbackend.exe"),
                "--port=" + port + " --firmware=" + firmware) { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
            var backends = new BackendService();
            backends.CreateBackend(new BackendOptionsRemote("127.0.0.1", port)).Start();
            Targets = new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService(backends);
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DeviceInfoService).Assembly.CodeBase).LocalPath), "Devices");
            var pack = new Pack { Devices = Directory.GetFiles(folder, "*.xml").Select(DeviceHost.Entry).Concat(extraDevices).ToList() };
            var devices = new Lazy<object>(() => new DeviceInfoService(null, null));
            ATServiceProvider.SetServiceProvider(new Provider(type =>
                type == typeof(STargetService) ? Targets : type == typeof(SDeviceInfoService) ? devices.Value
                : type == typeof(SPackService) ? pack : type == typeof(SStatusReportService) ? (object)Status : null));
        }

        /// <summary>
        /// The programming logic as the dialog sets it up: its log and progress, then the tool, the device
        /// and the interface chosen.
        /// </summary>
        public ProgrammingLogic Logic()
        {
            var logic = new ProgrammingLogic { LogHandler = message => { lock (Log) Log.Add(message); }, Progress = p => progress = p };
            logic.SelectTool(Targets.GetTools().Single());
            IStatus status;
            logic.SelectDevice("ATmega328P", out status);
            logic.SelectInterface("ISP");
            return logic;
        }

        public readonly List<string> Log = new List<string>();
        private volatile int progress;

        /// <summary>
        /// Starts a job of the logic and waits until its command set has run to the end or failed.
        /// </summary>
        public void Run(Action job)
        {
            progress = 0;
            int errors = Status.Errors.Count;
            job();
            WaitFor(() => progress == 100 || Status.Errors.Count > errors);
        }

        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
                Thread.Sleep(25);
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
            Targets.Disconnect();
            process.Kill();
            process.WaitForExit();
        }

        private sealed class Provider : IServiceProvider
        {
            private readonly Func<Type, object> services;

            public Provider(Func<Type, object> services)
            {
                this.services = services;
            }

            public object GetService(Type serviceType) => services(serviceType);
        }

        private sealed class Pack : IPackService, IDeviceManager
        {
            public System.Collections.Generic.IEnumerable<PackDeviceInfo> Devices { get; set; }
            public IDeviceManager DeviceManager => this;
            public IPackRepoManager PackRepoManager => null;
            public IProjectComponentManager GetProjectComponentManager(IProjectHandle projectHandle) => null;
            public string GetPackPath(string deviceName) => null;
            public IDevicePrerequisiteManager GetPrerequisiteManager(string deviceName) => null;
        }
    }
}
