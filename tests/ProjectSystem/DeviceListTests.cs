/*
 * Tests device listing and tool–device compatibility on a DeviceHost. The first test loads the
 * wizard's device list and looks devices up by name. The second adds a pack entry for ATmega328P
 * that lists a JTAGICE3 tool type and the simulator, then loads the tool service from the tools
 * folder. It checks both the compatibility checker and the device panel's DebuggerInfo against
 * that list. A wrapping provider supplies a do-nothing status service and the loaded tools, and
 * passes other requests to the host's provider.
 */
using System.IO;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI.Pages.DeviceSelection;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using Teltarex.VsIde.AvrStudio.Services.ToolService;
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Tests.Device;
using Xunit;

namespace Tests.ProjectSystem
{
    [Collection("ATServiceProvider")]
    public class DeviceListTests
    {
        /// <summary>
        /// Used both in the pack entry and for looking up the tool. LoadTools waits until a tool of
        /// this type is present.
        /// </summary>
        private const string IceType = "com.teltarex.avrdbg.tool.jtagice3";

        [Fact]
        public void ListsTheDevicesOfTheDeviceServiceAndFindsThemByName()
        {
            using (new DeviceHost())
            {
                var devices = new Devices();
                devices.Load();

                // Sorting the names makes the comparison independent of load order.
                Assert.Equal(new[] { "ATmega328P", "ATSAMD10C13A" }, devices.Select(d => d.Name).OrderBy(n => n));
                // The lowercase name still finds the device.
                Assert.Equal("ATmega", devices.GetDevice("atmega328p").Family);
                // A name the service does not know gives null, not an exception.
                Assert.Null(devices.GetDevice("ATtiny85"));
            }
        }

        [Fact]
        public void AToolIsCompatibleWithADeviceItsPackListsItFor()
        {
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DeviceInfoService).Assembly.CodeBase).LocalPath), "Devices");
            var mega = DeviceHost.Entry(Path.Combine(folder, "ATmega328P.xml"));
            // The ATmega328P entry is rebuilt with its tool list set to exactly these two types
            // and handed to the host as an extra device.
            using (new DeviceHost(new PackDeviceInfo(mega.Name, mega.XmlPath, mega.Summary, new[] { IceType, ToolBundleName.Simulator })))
            {
                // The tool service reports each tool it adds to the studio's status service.
                Tool.PresentationFrameworkResolver.Install();
                // Wraps the current provider so that status and tool-service requests are answered
                // here.
                var host = new WithStatus(ATServiceProvider.GetServiceProvider());
                ATServiceProvider.SetServiceProvider(host);
                // Tools is null until this assignment, and until then GetService returns null for
                // SToolService.
                var tools = host.Tools = LoadTools();
                var ice = tools.GetToolInfo(IceType).Single();

                var forMega = new ToolDeviceCompatibilityChecker(tools, ATServiceProvider.DeviceService, "ATmega328P");
                Assert.True(forMega.IsToolCompatible(ice));
                // A null tool is reported as incompatible rather than throwing.
                Assert.False(forMega.IsToolCompatible(null));
                // A known device whose pack does not list the tool gives false, while a device the
                // service does not know throws.
                Assert.False(forMega.AreCompatible(ice, "ATSAMD10C13A"));
                Assert.Throws<InvalidOperationException>(() => forMega.AreCompatible(ice, "ATtiny85"));

                // The device list's information panel shows the tools the selected device's pack lists.
                Assert.Equal(new[] { IceType, ToolBundleName.Simulator }.OrderBy(t => t), new DebuggerInfo("ATmega328P").compatibleToolInfos.Select(t => t.Type).OrderBy(t => t));
                // The ATSAMD10C13A entry lists no tools, so the panel has none to show.
                Assert.Empty(new DebuggerInfo("ATSAMD10C13A").compatibleToolInfos);
            }
        }

        private class WithStatus : IServiceProvider
        {
            private readonly IServiceProvider host;
            /// <summary>
            /// A transparent proxy for IStatusReportService that swallows every report.
            /// </summary>
            private readonly object status = new StatusSink().GetTransparentProxy();
            public IToolInfoService Tools;

            public WithStatus(IServiceProvider host)
            {
                this.host = host;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(SStatusReportService) ? status : serviceType == typeof(SToolService) ? Tools : host.GetService(serviceType);
            }
        }

        private class StatusSink : RealProxy
        {
            public StatusSink() : base(typeof(IStatusReportService)) { }

            public override IMessage Invoke(IMessage msg)
            {
                // Answers every call with a null return value and no out arguments.
                return new ReturnMessage(null, null, 0, null, (IMethodCallMessage)msg);
            }
        }

        internal static ToolInfoService LoadTools()
        {
            // The options object is made without running its constructor; only ToolLibraryPath is
            // set.
            var options = (ToolServiceOptions)FormatterServices.GetUninitializedObject(typeof(ToolServiceOptions));
            options.ToolLibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools");
            var service = new ToolInfoService(options);
            // The descriptions load on a thread of the service's own, one tool after another.
            for (int i = 0; i < 200 && !service.GetToolInfo(IceType).Any(); i++)
            {
                Thread.Sleep(50);
            }
            return service;
        }
    }
}
