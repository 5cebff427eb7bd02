using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;

namespace Tests.Device
{
    /// <summary>
    /// The host the device service runs in: the pack service lists the device descriptions shipped
    /// in the Devices folder beside the device service assembly, and statuses are recorded.
    /// </summary>
    internal class DeviceHost : IDisposable
    {
        public readonly List<IStatus> Statuses = new List<IStatus>();

        public DeviceHost(params PackDeviceInfo[] extraDevices)
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(DeviceServicePackage).Assembly.Location), "Devices");
            var devices = Directory.GetFiles(folder, "*.xml").Select(Entry).Concat(extraDevices).ToList();
            var host = new ServiceContainer(new DeviceServicePackage());
            host.AddService(typeof(SPackService), new Pack { Devices = devices });
            host.AddService(typeof(SStatusReportService), new StatusLog { Statuses = Statuses });
            ATServiceProvider.SetServiceProvider(host);
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
        }

        /// <summary>
        /// A pack entry as the pack lists it: name, family and core come from the pack, not the parser.
        /// </summary>
        public static PackDeviceInfo Entry(string xmlPath)
        {
            XElement device = XElement.Load(xmlPath).Element("devices").Element("device");
            return Entry((string)device.Attribute("name"), (string)device.Attribute("family"), (string)device.Attribute("architecture"), xmlPath);
        }

        public static PackDeviceInfo Entry(string name, string family, string architecture, string xmlPath)
        {
            return new PackDeviceInfo(name, xmlPath, new Summary { Name = name, Family = family, Architecture = architecture }, new string[0]);
        }

        private class Pack : IPackService, IDeviceManager
        {
            public IEnumerable<PackDeviceInfo> Devices { get; set; }
            public IDeviceManager DeviceManager => this;
            public IPackRepoManager PackRepoManager => null;
            public string GetPackPath(string deviceName) => null;
            public IDevicePrerequisiteManager GetPrerequisiteManager(string deviceName) => null;
        }

        private class Summary : IDeviceSummary
        {
            public string Name { get; set; }
            public string Family { get; set; }
            public string Architecture { get; set; }
            public string Subfamily => null;
            public NumericString ProgMemory => null;
            public NumericString DataMemory => null;
            public NumericString Eeprom => null;
            public NumericString Speed => null;
            public string Vcc => null;
            public IEnumerable<IProcessor> Processors => null;
            public IEnumerable<IDeviceBook> DeviceBooks => null;
            public IEnumerable<IDevicePrerequisite> DevicePrerequisites => null;
            public string GetProperty(string propertyName) => null;
        }

        private class StatusLog : IStatusReportService
        {
            public List<IStatus> Statuses;
            public void ReportStatus(IStatus status) => Statuses.Add(status);
            public void ReportStatus(IStatus status, string panelName) => Statuses.Add(status);
            public void ReportStatusInteractive(IStatus status) => Statuses.Add(status);
            public void ReportStatusInteractive(IStatus status, System.Windows.Window owner) => Statuses.Add(status);
            public void WriteOutputWindow(string outputText) { }
            public void WriteOutputWindow(string outputText, string panelName) { }
            public void WriteOutputWindow(string outputText, string panelName, StatusSeverity severity) { }
            public void ReportError(string message) { }
            public void ReportError(int componentId, string message) { }
            public void ReportError(string message, Exception ex) { }
            public void ReportError(int componentId, string message, Exception ex) { }
            public void ReportWarning(string message) { }
            public void ReportWarning(int componentId, string message) { }
            public void ReportWarning(string message, Exception ex) { }
            public void ReportWarning(int componentId, string message, Exception ex) { }
            public void ReportInformation(string message) { }
            public void ReportInformation(int componentId, string message) { }
        }
    }
}
