/*
 * Answers device-support queries from the enabled part packs that PartPackManager collects: which
 * packs are installed, which packs cover a device name, and where a device's firmware or named
 * resource lives. The constructor takes its three discoverers from a factory and builds a
 * case-insensitive dictionary that maps device names to packs. Packs are added in the manager's
 * order, which sorts them by version from highest to lowest. Firmware and resource lookups use the
 * first pack returned for a device and join paths onto that pack's installed folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService
{

    sealed class DeviceSupportService : SDeviceSupportService, IDeviceSupportService
    {
        private readonly AbstractDiscoverer _devicesDiscoverer, _toolsDiscoverer, _modelsDiscoverer;
        /// <summary>
        /// Null until built, and it stays null while no part pack is installed; every lookup below
        /// checks for that.
        /// </summary>
        private PartPackDictionary _ppdevicedictionary = null;

        private PartPackDictionary PPDeviceDictionary
        {
            get
            {
                // With no packs found, the field stays null, so each access retries the build and
                // picks up packs that PartPackManager finds later.
                if (_ppdevicedictionary == null)
                {
                    CreatePPDictionary();
                }
                return _ppdevicedictionary;
            }
        }

        public DeviceSupportService(AbstractDeviceSupportServiceFactory deviceSupportServiceFactory)
        {
            this._devicesDiscoverer = deviceSupportServiceFactory.CreateDevicesDiscoverer();
            this._toolsDiscoverer = deviceSupportServiceFactory.CreateToolsDiscoverer();
            this._modelsDiscoverer = deviceSupportServiceFactory.CreateModelsDiscoverer();
            CreatePPDictionary();
        }

        private void CreatePPDictionary()
        {
            // PartPackExtensionsList falls back to an empty sequence instead of null, so Any() is
            // called directly here; with no packs the field is left null.
            if (PartPackManager.PartPackExtensionsList.Any())
            {
                // Keys ignore case, so "ATmega8" and "atmega8" reach the same packs. Each Add
                // files the pack under the names in its DeviceList, as PartPackDictionary supplies
                // them.
                _ppdevicedictionary = new PartPackDictionary(StringComparer.OrdinalIgnoreCase);
                foreach (var item in PartPackManager.PartPackExtensionsList)
                {
                    _ppdevicedictionary.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns every enabled pack in the manager's order (highest version first), or an empty
        /// sequence when there are none.
        /// </summary>
        public IEnumerable<IPartPackExtension> GetInstalledPartPacks()
        {
            return PartPackManager.PartPackExtensionsList;
        }

        /// <summary>
        /// Returns the packs that list deviceName, or an empty sequence for an unknown device or
        /// when no pack is installed. A null or empty name throws ArgumentException.
        /// </summary>
        public IEnumerable<IPartPackExtension> GetInstalledPartPacks(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentException("Device name can't be empty or null", "deviceName");
            }

            if (PPDeviceDictionary != null && PPDeviceDictionary.Contains(deviceName))
            {
                return PPDeviceDictionary[deviceName];
            }

            return Enumerable.Empty<IPartPackExtension>();
        }

        /// <summary>
        /// Reports whether any installed pack lists deviceName, ignoring case; a null or empty name
        /// throws ArgumentException.
        /// </summary>
        public bool IsPartPackSupportedDevice(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentException("Device name can't be empty or null", "deviceName");
            }

            bool result = false;
            if (PPDeviceDictionary != null)
            {
                result = PPDeviceDictionary.Contains(deviceName);
            }

            // Only a positive result is logged, as an information entry that names the first
            // matching pack's id, version and installed path; a negative result is returned
            // without logging.
            IVsActivityLog activityLog = ATServiceProvider.GetService<SVsActivityLog, IVsActivityLog>();
            if (activityLog != null)
            {
                if (result)
                {
                    String logMessage;
                    logMessage = String.Format("{0}({1}) - result {2}, PartpackId - {3}, PartpackVersion - {4}, PartpackPath{5}",
                                               "IsPartPackSupportedDevice", deviceName, "True", PPDeviceDictionary[deviceName].First().PartPackId,
                                               PPDeviceDictionary[deviceName].First().PartPackVersion, PPDeviceDictionary[deviceName].First().PartPackInstalledPath);
                    activityLog.LogEntry((uint)(__ACTIVITYLOG_ENTRYTYPE.ALE_INFORMATION), ToString(), logMessage);
                }
            }

            return result;

        }

        /// <summary>
        /// Delegates to the devices discoverer, which builds its list on the first call and returns
        /// the same list afterwards.
        /// </summary>
        public IEnumerable<string> GetPartPackDevicesPath()
        {
            return _devicesDiscoverer.DiscoverPath();
        }

        /// <summary>
        /// Delegates to the tools discoverer, which builds its list on the first call and returns
        /// the same list afterwards.
        /// </summary>
        public IEnumerable<string> GetPartPackToolsPath()
        {
            return _toolsDiscoverer.DiscoverPath();
        }

        /// <summary>
        /// Builds the path from the first matching pack's folder plus "tools" and toolName; for
        /// example, folder P and tool T give P\tools\T. The result is not checked on disk, and it
        /// is null when no pack lists the device. Null or empty arguments throw ArgumentException.
        /// </summary>
        public string GetFirmwarePath(string deviceName, string toolName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentException("Device name can't be empty or null", "deviceName");
            }

            if (string.IsNullOrEmpty(toolName))
            {
                throw new ArgumentException("Tool name can't be empty or null", "toolName");
            }

            string firmwarePath = null;
            IEnumerable<IPartPackExtension> ppPath = GetInstalledPartPacks(deviceName);
            if (ppPath == null)
            {
                return null;
            }

            IPartPackExtension ppExtn = ppPath.FirstOrDefault();

            if (ppExtn != null)
            {
                firmwarePath = Path.Combine(ppExtn.PartPackInstalledPath, "tools", toolName);
            }

            return firmwarePath;
        }

        /// <summary>
        /// Resolves one resource path for a device: it takes the first pack that lists the device,
        /// finds the device's entry in that pack's parsed resources.xml, then takes the first
        /// resource whose type matches resourceName, ignoring case. The result is a one-element
        /// list.
        /// </summary>
        public IEnumerable<string> GetResources(string deviceName, string resourceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentException("Device name can't be empty or null", "deviceName");
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                throw new ArgumentException("Resource Name can't be empty or null", "resourceName");
            }

            IEnumerable<IPartPackExtension> ppPath = GetInstalledPartPacks(deviceName);
            if (ppPath == null)
            {
                throw new ObvaFen.Services.Device.DeviceNotFoundException();
            }

            IPartPackExtension ppExtn = ppPath.FirstOrDefault();
            if (ppExtn != null)
            {
                PartPackExtension ppExtensionFound = ppExtn as PartPackExtension;
                if (ppExtensionFound != null)
                {
                    // The name is matched again here, ignoring case, because one resources.xml can
                    // describe several devices.
                    IEnumerable<Device> deviceEnumFound = ppExtensionFound.PPResourceInfo.devicelist.Where(device => device.Name.Equals(deviceName, StringComparison.OrdinalIgnoreCase));
                    if (deviceEnumFound.Any())
                    {
                        ResourceGroup resGroup = deviceEnumFound.FirstOrDefault().ResourceGroup;
                        if (resGroup != null)
                        {
                            Resources[] resources = resGroup.Resources;
                            if (resources != null)
                            {
                                IEnumerable<Resources> resourcesFound = resources.Where(resource => resource.Type.Equals(resourceName, StringComparison.OrdinalIgnoreCase));
                                if (resourcesFound.Any())
                                {
                                    // For example, pack folder P and relative path "lib/x.a" give
                                    // P\lib/x.a, because Path.Combine keeps the relative part as
                                    // written.
                                    return new List<string>() { Path.Combine(ppExtn.PartPackInstalledPath, resourcesFound.FirstOrDefault().RelativePPackPath) };
                                }
                            }

                        }

                    }
                }
            }

            // Reached when no pack lists the device, or when the parsed data has no matching
            // device entry, resource group or resource type.
            throw new ObvaFen.Services.Device.ResourceNotFoundException();
        }

    }
}
