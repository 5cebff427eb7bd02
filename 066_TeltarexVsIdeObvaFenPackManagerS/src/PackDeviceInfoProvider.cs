/*
 * Gathers one device's name, summary, first ATDF file name and tool ids into a PackDeviceInfo.
 * CreatePackDeviceInfo calls the protected virtual getters in turn, so a derived class can replace
 * any single source and keep the same assembly order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltarexPackManagerWrapper;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;


namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal class PackDeviceInfoProvider 
    {
        private readonly IDevice _device;
        public PackDeviceInfoProvider(IDevice device)
        {
            _device = device;
        }
        public PackDeviceInfo CreatePackDeviceInfo()
        {
            string name = GetDeviceName();
            IDeviceSummary deviceSummary = new DeviceManager.DeviceSummary(_device);
            string deviceXmlPath = GetDeviceXmlPath();
            IEnumerable<string> tools = GetTools();
            return new PackDeviceInfo(name, deviceXmlPath, deviceSummary, tools);
        }

        protected virtual IEnumerable<string> GetTools()
        {
            return _device.GetAtToolList().Select(tool => tool.Id);
        }

        protected virtual string GetDeviceName()
        {
            return _device.Name;
        }

        protected virtual string GetDeviceXmlPath()
        {
            // A device with no ATDF entries has no path to give, so creation stops here with an
            // exception, after the name and summary were already built.
            if (!_device.GetAtdfList().Any())
                throw new Exception("Atdf missing for device %s: " + _device.Name);

            return _device.GetAtdfList().First().Name;
        }
    }
}
