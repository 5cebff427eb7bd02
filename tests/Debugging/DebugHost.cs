using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Tests.TargetService;
using Xunit;

namespace Tests.Debugging
{
    /// <summary>
    /// The host of the debugging parts: the target service on the back-end stand-in, a status log (and a trace service
    /// where a test gives one) through the service locator; programs are launched as listings of their lines and symbols.
    /// </summary>
    internal class DebugHost : IDisposable
    {
        private readonly BackendFixture backend;
        private readonly ServiceContainer host = new ServiceContainer();
        public readonly StatusLog Status = new StatusLog();

        public DebugHost(BackendFixture backend, ITraceService traceService = null)
        {
            this.backend = backend;
            host.AddService(typeof(STargetService), backend.Service);
            host.AddService(typeof(SStatusReportService), Status);
            if (traceService != null)
                host.AddService(typeof(STraceService), traceService);
            ATServiceProvider.SetServiceProvider(host);
        }

        public void AddService(Type serviceType, object service)
        {
            host.AddService(serviceType, service);
        }

        public DebugTarget Launch(params string[] listing)
        {
            string program = Path.Combine(Path.GetTempPath(), "app" + Guid.NewGuid().ToString("N") + ".elf");
            File.WriteAllLines(program, listing);
            DebugTarget target = backend.Service.GetTools().Single().CreateDebugTarget();
            target.DeviceName = "ATSAMD10C13A";
            IStatus status;
            Assert.True(target.LaunchSuspended(program, null, true, true, out status, false, false));
            return target;
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
        }
    }
}
