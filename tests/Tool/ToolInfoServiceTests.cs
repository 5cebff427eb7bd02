using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Services.ToolService;
using Xunit;

// The services are found through one static locator, and the tool service loads on a thread of its
// own: test classes that set the locator must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Tool
{
    /// <summary>
    /// Tests in one named xUnit collection never run side by side.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class ToolInfoServiceTests : IDisposable
    {
        /// <summary>
        /// This key is listed by the fake pack entries as supporting DeviceA, and it is passed to
        /// GetToolInfo and to the compatibility queries.
        /// </summary>
        private const string IceType = "com.teltarex.avrdbg.tool.jtagice3";

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test starts with an
        /// empty log.
        /// </summary>
        private readonly StatusLog statusLog;
        private readonly ServiceContainer host = new ServiceContainer();

        public ToolInfoServiceTests()
        {
            // Install returns at once after its first call, so running it for every test costs
            // little.
            PresentationFrameworkResolver.Install();
            statusLog = NewStatusLog();
            // The status service that the host's status package provides.
            host.AddService(typeof(SStatusReportService), statusLog);
            // From here on, services fetched through the static locator come from this container.
            ATServiceProvider.SetServiceProvider(host);
        }

        /// <summary>
        /// NoInlining keeps the StatusLog construction in its own method, so that code is compiled
        /// when the method is first called, which is after Install has run in the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static StatusLog NewStatusLog()
        {
            return new StatusLog();
        }

        public void Dispose()
        {
            // Clears the static provider so that a later test does not find this test's container.
            ATServiceProvider.SetServiceProvider(null);
        }

        // The options page names the tool library folder: here the tools folder shipped beside the
        // service. The page is a shell dialog page, so outside the shell only its stored path is set.
        private static ToolInfoService LoadTools()
        {
            // GetUninitializedObject runs no constructor, so every field other than
            // ToolLibraryPath keeps its default value.
            var options = (ToolServiceOptions)FormatterServices.GetUninitializedObject(typeof(ToolServiceOptions));
            options.ToolLibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools");
            var service = new ToolInfoService(options);
            // Polls every 50 ms for at most 200 rounds (about 10 seconds) and returns as soon as
            // any tool is listed. After the timeout the service is still returned, and the
            // assertions then fail on an empty list.
            for (int i = 0; i < 200 && !service.GetTools().Any(); i++)
            {
                Thread.Sleep(50);
            }
            return service;
        }

        [Fact]
        public void LoadsTheToolDescriptionsAndListsTheToolsWithTheirInterfaces()
        {
            var service = LoadTools();

            // Sorting by name makes tools[0] the JtagIce3 tool, whatever order the loader
            // produced.
            var tools = service.GetTools().OrderBy(t => t.Name).ToList();
            Assert.Equal(new[] { "JtagIce3", "Simulator" }, tools.Select(t => t.Name));
            // Of the two tools, only the simulator is listed as non-detectable.
            Assert.Equal(new[] { "Simulator" }, service.GetNonDetectableTools().Select(t => t.Name));

            var ice = tools[0];
            Assert.Equal(new[] { "JTAG", "PDI", "debugWIRE" }, ice.DebuggingInterfaces.Select(i => i.Name));
            Assert.Equal(new[] { "JTAG", "ISP", "PDI" }, ice.ProgrammingInterfaces.Select(i => i.Name));
            // The expected arrays fix the order of the interfaces, so First picks JTAG here and
            // ElementAt(1) picks ISP below.
            var jtag = Assert.IsAssignableFrom<IJtagInterface>(ice.DebuggingInterfaces.First());
            Assert.Equal(JtagUseExternalReset.Selectable, jtag.ExternalReset);
            Assert.Equal(200000, jtag.InterfaceClock.DefaultFrequency);
            Assert.Equal(4, jtag.DaisyChain.MaxDevicesBefore);
            var isp = Assert.IsAssignableFrom<IClockedInterface>(ice.ProgrammingInterfaces.ElementAt(1));
            Assert.Equal(new[] { 125000, 250000, 1000000 }, isp.InterfaceClock.Frequencies);
            // The ICE tool is expected to connect over USB.
            Assert.Equal(ToolConnectionLinkType.LINK_USB, ice.ToolConnection.GetToolConnectionLinkType());
        }

        [Fact]
        public void TellsWhichInterfacesAToolOffersForADevice()
        {
            // The pack service knows which tools support each device.
            host.AddService(typeof(SPackService), new Packs(
                new PackDeviceInfo("DeviceA", "DeviceA.atdf", null, new[] { IceType, ToolBundleName.Simulator }),
                new PackDeviceInfo("DeviceB", "DeviceB.atdf", null, new[] { ToolBundleName.Simulator })));
            var service = LoadTools();

            // Device names match without regard to case, so "devicea" finds DeviceA. DeviceB lists
            // only the simulator, so the ICE tool does not match it.
            Assert.True(service.IsDeviceCompatibleWithTool(IceType, "devicea"));
            Assert.False(service.IsDeviceCompatibleWithTool(IceType, "DeviceB"));
            Assert.Contains(IceType, service.GetCompatibleToolTypes("DeviceA"));
            Assert.Equal(new[] { "DeviceA" }, service.GetCompatibleDeviceNames(IceType));

            // The device has an ISP and a PDI interface: the tool offers the interfaces of those types.
            var deviceInterfaceTypes = new[] { ToolDeviceInterfaceType.Isp, ToolDeviceInterfaceType.Pdi };
            // Single fails unless exactly one tool has this type. The filter keeps a programming
            // interface when its type list shares at least one type with the device's list: JTAG
            // is dropped, and ISP and PDI remain.
            var offered = service.GetToolInfo(IceType).Single().ProgrammingInterfaces
                .Where(i => i.InterfaceTypeList.Any(deviceInterfaceTypes.Contains)).Select(i => i.Name);
            Assert.Equal(new[] { "ISP", "PDI" }, offered);
        }

        [Fact]
        public void AToolFileWithAMissingOrMalformedEntry()
        {
            // A fresh GUID-named folder, removed with all its content in the finally block.
            var dir = Path.Combine(Path.GetTempPath(), "tooltest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // No type: the file is rejected without a report.
                var noType = Write(dir, "notype.xml", "<name>NoType</name>");
                // Write wraps the body in a toolinfo element of the accepted version, so the only
                // fault in this file is the missing type.
                Assert.False(new ToolInfo(new FileInfo(noType)).IsValid);
                // The log must still be empty here, because the version case below expects exactly
                // one error.
                Assert.Empty(statusLog.Errors);

                // A clock type other than the two accepted spellings drops the clock, not the tool.
                var badClock = Write(dir, "badclock.xml", "<type>t</type><programmingInterfaces><interface interface=\"ISP\" displayname=\"ISP\">"
                    + "<clock type=\"Continuous\"><minfrequency>1000</minfrequency></clock></interface></programmingInterfaces>");
                // The clock type "Continuous" is not accepted, so the interface is kept without a
                // clock.
                var tool = new ToolInfo(new FileInfo(badClock));
                Assert.True(tool.IsValid);
                Assert.Null(((IClockedInterface)tool.ProgrammingInterfaces.Single()).InterfaceClock);

                // Another version of the format is rejected and reported.
                var oldVersion = Path.Combine(dir, "old.xml");
                // Written directly instead of through Write, because Write always uses version
                // 6.2.1123.
                File.WriteAllText(oldVersion, "<toolinfo version=\"5.0\"><type>t</type></toolinfo>");
                Assert.False(new ToolInfo(new FileInfo(oldVersion)).IsValid);
                // Single requires exactly one report, and the two earlier files reported nothing.
                Assert.Contains("unsupported version", statusLog.Errors.Single());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AToolFileThatIsNotWellFormedIsRejectedAndReported()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tooltest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // A description file cut off while it was written.
                var cut = Path.Combine(dir, "cut.xml");
                // The name element and the root element are never closed, so the XML is not well
                // formed.
                File.WriteAllText(cut, "<toolinfo version=\"6.2.1123\"><type>t</type><name>Cut");
                Assert.False(new ToolInfo(new FileInfo(cut)).IsValid);
                // The parse failure is reported to the status service exactly once.
                Assert.Contains("Failed to parse", statusLog.Errors.Single());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Wraps the body in a root element with version 6.2.1123, the version these tests use for
        /// files that should pass the version check.
        /// </summary>
        private static string Write(string dir, string name, string body)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, "<toolinfo version=\"6.2.1123\">" + body + "</toolinfo>");
            return path;
        }

        /// <summary>
        /// A fake pack service that is also its own device manager: DeviceManager returns this
        /// object, and Devices returns the entries given to the constructor. Every other member
        /// returns null.
        /// </summary>
        private class Packs : IPackService, SPackService, IDeviceManager
        {
            private readonly PackDeviceInfo[] devices;

            public Packs(params PackDeviceInfo[] devices)
            {
                this.devices = devices;
            }

            public IDeviceManager DeviceManager { get { return this; } }
            public IPackRepoManager PackRepoManager { get { return null; } }
            public IProjectComponentManager GetProjectComponentManager(IProjectHandle projectHandle) { return null; }
            public IEnumerable<PackDeviceInfo> Devices { get { return devices; } }
            public string GetPackPath(string deviceName) { return null; }
            public IDevicePrerequisiteManager GetPrerequisiteManager(string deviceName) { return null; }
        }


    }
}
