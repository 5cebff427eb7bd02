using System;
using System.Collections.Generic;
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
    /// in the Devices folder beside the device service assembly. No status service: its interface
    /// names a WPF window, which cannot load here.
    /// </summary>
    internal class DeviceHost : IDisposable
    {
        public DeviceHost(params PackDeviceInfo[] extraDevices)
        {
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DeviceInfoService).Assembly.CodeBase).LocalPath), "Devices");
            var devices = Directory.GetFiles(folder, "*.xml").Select(Entry).Concat(extraDevices).ToList();
            // The Shell package cannot load here: its service is created on first request, as its
            // creator does, without the options page, which needs the Shell.
            var deviceService = new Lazy<object>(() => new DeviceInfoService(null, null));
            var pack = new Pack { Devices = devices };
            var host = new Host(type => type == typeof(SDeviceInfoService) ? deviceService.Value
                : type == typeof(SPackService) ? pack : null);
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

        private class Host : IServiceProvider
        {
            private readonly Func<Type, object> services;

            public Host(Func<Type, object> services)
            {
                this.services = services;
            }

            public object GetService(Type serviceType) => services(serviceType);
        }

        private class Pack : IPackService, IDeviceManager
        {
            public IEnumerable<PackDeviceInfo> Devices { get; set; }
            public IDeviceManager DeviceManager => this;
            public IPackRepoManager PackRepoManager => null;
            public IProjectComponentManager GetProjectComponentManager(IProjectHandle projectHandle) => null;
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
    }
}
