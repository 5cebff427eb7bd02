/*
 * Loads device descriptions in two tiers: a background pass that fills the repository with
 * high-level pack information, and low-level device details parsed from XML files when needed. The
 * constructor gives its strategy manager callbacks that write into this loader's repository, and
 * it starts the high-level pass once all fields are set. Every query waits for that pass before it
 * reads the repository. GetDevices loads all low-level details if they are still missing, while
 * GetDevice loads only the one device it is asked for.
 */
using ObvaFen.Services.Device;
using ObvaFen.Extensibility.Toolchain;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
//using Teltarex.Data;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    class DeviceLoader : IDeviceLoader
    {
        private IDeviceRepository _deviceRepository;
        private IDeviceFactory _deviceFactory;
        private IDeviceLoadStrategyManager _deviceLoadStrategyManager;

        public bool AreDevicesLoaded
        {
            get
            {
                // True once low-level details are loaded; GetDevices uses the same check to decide
                // whether it must load them first.
                return _deviceLoadStrategyManager.AreLowLevelDeviceDetailsLoaded();
            }
        }

        public bool IsDeviceSummaryGenerated
        {
            get
            {
                return _deviceLoadStrategyManager.AreHighLevelDeviceDetailsLoaded();
            }
        }

        public DeviceLoader(IDeviceServiceOptions options)
        {
            // The maker holds this loader rather than its fields, so the callbacks it builds can
            // reach the repository and factory that Init assigns afterwards.
            AsyncDeviceLoadStrategyManagerMaker asyncDeviceLoadStrategyManagerMaker
                = new AsyncDeviceLoadStrategyManagerMaker(this);

            Init(new DeviceRepository(), 
                new DeviceFactoryEx(), 
                asyncDeviceLoadStrategyManagerMaker.CreateAsyncDeviceLoadStrategyManager());
        }

        public DeviceLoader(IDeviceRepository deviceRepository, IDeviceFactory deviceFactory, IDeviceLoadStrategyManager deviceLoadStrategyManager)
        {
            Init(deviceRepository, deviceFactory, deviceLoadStrategyManager);
        }
        
        void Init(IDeviceRepository deviceRepository, IDeviceFactory deviceFactory, IDeviceLoadStrategyManager deviceLoadStrategyManager)
        {
            _deviceRepository = deviceRepository;
            _deviceFactory = deviceFactory;
            _deviceLoadStrategyManager = deviceLoadStrategyManager;
            
            // This call comes only after all three fields are set, because the load callbacks read
            // the loader's repository and factory.
            _deviceLoadStrategyManager.StartGetHighLevelDeviceDetails();
        }
        
        public IEnumerable<IDevice> GetDevices()
        {
            // Blocks until the high-level pass finishes, so the repository's names and summaries
            // are complete before anything is read.
            _deviceLoadStrategyManager.WaitForGettingHighLevelDeviceDetails();
            
            // This means that the device service was instantiated with a fast option
            // thus the details of the devices are not loaded
            if (!_deviceLoadStrategyManager.AreLowLevelDeviceDetailsLoaded())
            {
                _deviceLoadStrategyManager.LoadLowLevelDeviceDetails();
            }

            return _deviceRepository.GetLowLevelDevices();
        }

        public IEnumerable<string> GetDeviceNames()
        {
            _deviceLoadStrategyManager.WaitForGettingHighLevelDeviceDetails();

            return _deviceRepository.GetDeviceNames();
        }

        public IEnumerable<IDeviceSummary> GetDeviceSummary()
        {
            _deviceLoadStrategyManager.WaitForGettingHighLevelDeviceDetails();
            
            return _deviceRepository.GetDeviceSummary();
        }

        public IDeviceSummary GetDeviceSummary(string name)
        {
            _deviceLoadStrategyManager.WaitForGettingHighLevelDeviceDetails();
            
            return GetDeviceSummaryFromRepo(name);
        }

        /// <summary>
        /// Returns the cached low-level device, or loads it through its summary when it is missing.
        /// Returns null when no summary with a name and family exists, or when loading stores no
        /// device.
        /// </summary>
        public IDevice GetDevice(string name)
        {
            _deviceLoadStrategyManager.WaitForGettingHighLevelDeviceDetails();

            // in case our device comes from the lookup xml the name we get does not exactly match the device name 
            string cachedName = name;
            
            if (!_deviceRepository.IsLowLevelDeviceExists(cachedName))
            {
                IDeviceSummary deviceSummary = GetDeviceSummaryFromRepo(name);
                if (deviceSummary != null && !string.IsNullOrEmpty(deviceSummary.Name) && !string.IsNullOrEmpty(deviceSummary.Family))
                {
                    // Switches to the summary's name, so the load and the final lookup both use
                    // the name the repository stores rather than the one passed in.
                    cachedName = deviceSummary.Name;
                    _deviceLoadStrategyManager.LoadLowLevelDevice(cachedName, deviceSummary.Family);

                    // The load can leave the repository unchanged when the factory returns null,
                    // so existence is checked again before reading.
                    if (!_deviceRepository.IsLowLevelDeviceExists(cachedName))
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            return _deviceRepository.GetLowLevelDevice(cachedName);
        }

        public IDictionary<string, Platforms> GetDeviceFamilyCoreMapper()
        {
            _deviceLoadStrategyManager.WaitForGettingHighLevelDeviceDetails();

            return _deviceRepository.GetDeviceCoreAggregators();
        }

        IDeviceSummary GetDeviceSummaryFromRepo(string name)
        {
            return _deviceRepository.GetDeviceSummary(name);
        }

        class AsyncDeviceLoadStrategyManagerMaker
        {
            readonly DeviceLoader _deviceLoader;

            public AsyncDeviceLoadStrategyManagerMaker(DeviceLoader deviceLoader)
            {
                _deviceLoader = deviceLoader;
            }
            



            public AsyncDeviceLoadStrategyManager CreateAsyncDeviceLoadStrategyManager () 
            {
                return new AsyncDeviceLoadStrategyManager(
                    LoadLowLevelDevice, LoadHighLevelDevice, (() =>
                    {
                        return this._deviceLoader._deviceFactory.GetInstalledDevices ();
                    })) ;
            }

            private void LoadHighLevelDevice(PackDeviceInfo highLevelDeviceInfo)
            {
                _deviceLoader._deviceRepository.AddHighLevelDeviceInfo(highLevelDeviceInfo);
            }

            private void LoadLowLevelDevice(SubDeviceInfo subDeviceInfo)
            
            {
                // Skips devices already in the repository, so a repeated load request does not
                // parse the same file twice.
                if (!_deviceLoader._deviceRepository.IsLowLevelDeviceExists(subDeviceInfo.DeviceName))
                {
                    string xmlFilePath = _deviceLoader._deviceRepository.GetDeviceXmlPath(subDeviceInfo.DeviceName);

                    IDevice lowLevelDevice = _deviceLoader._deviceFactory.CreateLowLevelDevice(subDeviceInfo, xmlFilePath);
                    // A null device from the factory is not stored, and GetDevice's second
                    // existence check then reports that device as null.
                    if (lowLevelDevice != null) _deviceLoader._deviceRepository.AddLowLevelDevice(lowLevelDevice);
                }
            }
        }
    }
}
