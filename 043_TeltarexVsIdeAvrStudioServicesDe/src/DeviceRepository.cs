/*
 * Keeps device data in four case-insensitive concurrent maps: parsed low-level devices, device XML
 * paths and device summaries keyed by device name, and the platforms used by each device family.
 * One call with high-level pack info fills the path, summary and family maps, while parsed devices
 * are added separately. Adding a name that is already present replaces the earlier entry. List
 * getters return copies, while the family map is handed out as the live object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Catch all device data
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceRepository : IDeviceRepository
    {
        #region Private Fields

        /// <summary>
        /// Lookups ignore case, so a device added as "ABC" is found as "abc".
        /// </summary>
        private readonly ConcurrentDictionary<string, IDevice> _loadedDevices = new ConcurrentDictionary<string, IDevice>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, string> _availableDevices = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, IDeviceSummary> _deviceSummarylist = new ConcurrentDictionary<string, IDeviceSummary>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, Platforms> _deviceFamilyCoreMapper = new ConcurrentDictionary<string, Platforms>(StringComparer.OrdinalIgnoreCase);

        #endregion //Private Fields

        #region IDeviceRepository

        public void AddLowLevelDevice(IDevice device)
        {
            _loadedDevices[device.Name] = device;
        }

        public IDevice GetLowLevelDevice(string deviceName)
        {
            if (!IsLowLevelDeviceExists(deviceName))
            {
                // Missing names throw rather than return null, unlike GetDeviceSummary(string).
                throw new DeviceNotInDeviceRepoException("Device not loaded");
            }

            return _loadedDevices[deviceName];
        }

        public IEnumerable<IDevice> GetLowLevelDevices()
        {
            // ToList copies the values, so the returned list does not change when devices are
            // added later.
            return _loadedDevices.Values.ToList();
        }

        public bool IsLowLevelDeviceExists(string deviceName)
        {
            return _loadedDevices.ContainsKey(deviceName);
        }

        public void AddHighLevelDeviceInfo(PackDeviceInfo highLevelDevice)
        {
            // The three maps are updated one after another, so a concurrent reader may briefly see
            // a device's path before its summary or family entry.
            _availableDevices[highLevelDevice.Name] = highLevelDevice.XmlPath;
            _deviceSummarylist[highLevelDevice.Name] = highLevelDevice.Summary;
            PopulateDeviceCoreAggregator(highLevelDevice);
        }

        public IEnumerable<IDeviceSummary> GetDeviceSummary()
        {
            return _deviceSummarylist.Values.ToList();
        }

        public IDeviceSummary GetDeviceSummary(string deviceName)
        {
            // Returns null for an unknown name instead of throwing.
            return !_deviceSummarylist.ContainsKey(deviceName) ? null : _deviceSummarylist[deviceName];
        }

        /// <summary>
        /// This method returns the device name (in string format) for all installed devices.
        /// </summary>
        /// <returns> The device name (in string format) for all installed devices.</returns>
        public IEnumerable<string> GetDeviceNames()
        {
            // Names come from the summary map, so they list devices added through
            // AddHighLevelDeviceInfo, not low-level devices added alone.
            return _deviceSummarylist.Keys.ToList();
        }

        public string GetDeviceXmlPath(string deviceName)
        {
            if (!_availableDevices.ContainsKey(deviceName))
            {
                throw new DeviceNotInDeviceRepoException("Device not available");
            }

            return _availableDevices[deviceName];
        }

        public IDictionary<string, Platforms> GetDeviceCoreAggregators()
        {
            // Returns the map itself, not a copy: callers see later family updates, and writes
            // through it change the repository.
            return _deviceFamilyCoreMapper;
        }
        #endregion

        #region private Methods

        /// <summary>
        /// May be called on serveral threads simultaneously.
        /// </summary>
        private void PopulateDeviceCoreAggregator(PackDeviceInfo highLevelDevice)
        {
            var deviceFamily = highLevelDevice.Summary.Family;
            // Example: a family whose devices report AVR8 and then AVR32 ends with Platforms.AVR8
            // | Platforms.AVR32.
            var platform = DeviceUtil.GetPlatformFromArch(highLevelDevice.Summary.Architecture);
            // The add-or-OR step is done atomically by the map, so concurrent updates of the
            // same family keep every platform flag.
            _deviceFamilyCoreMapper.AddOrUpdate(deviceFamily, platform, (k, existing) => existing | platform);
        }

        #endregion // private methods
    }

    /// <summary>
    /// Exception thrown when the device is not found in the Device Repo.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceNotInDeviceRepoException : Exception
    {
        /// <summary>
        /// Carries only a message; GetLowLevelDevice and GetDeviceXmlPath throw it for unknown
        /// names.
        /// </summary>
        public DeviceNotInDeviceRepoException(string message)
            : base(message)
        {
        }
    }
}
