/*
 * Loads device details in two stages through caller-supplied delegates: a background task passes
 * each pack device to the high-level loader, and a later call runs the low-level loader in
 * parallel on a name-and-family record for each device. Each stage calls the device list delegate
 * afresh. Two volatile flags report when each stage has finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Provides Loading infrastructure for LowLevel Devices based on Async Model:
    ///     1. Load LowLevel Devices in background Thread , PackDeviceInfo 
    ///     2. Load LowLevel Devices All+ Explicit call on UI Thread 
    /// </summary>
    /// <remarks>
    /// 1 or 2 might throw Exception : When parsing Explicit LowLevel Devices after a failed parsing of the same all LowLevel Devices in case 1.
    /// </remarks>
    [ExcludeFromCodeCoverage]
    internal class AsyncDeviceLoadStrategyManager : IDeviceLoadStrategyManager
    {
        private readonly Action<SubDeviceInfo> _loadLowLevelDevice;

        private readonly Func<IEnumerable<PackDeviceInfo>> _devices;

        private readonly Func<IEnumerable<SubDeviceInfo>> _subDeviceInfos;

        private readonly Action<PackDeviceInfo> _loadHighLevelDevice;

        private readonly Task _loadDevicesTask;

        /// <summary>
        /// Held around the whole parallel bulk load and around each single load, so an explicit
        /// load waits until a running bulk load is done.
        /// </summary>
        private readonly object _lock = new object();
        
        private volatile bool _lowLevelDeviceDetailsLoaded;

        private volatile bool _highLevelDeviceDetailsLoaded;

        public AsyncDeviceLoadStrategyManager(Action<SubDeviceInfo> loadLowLevelDevice, Action<PackDeviceInfo> loadHighLevelDevice, Func<IEnumerable<PackDeviceInfo>> devices)
        {
            _loadLowLevelDevice = loadLowLevelDevice;
            _loadHighLevelDevice = loadHighLevelDevice;
            _subDeviceInfos = GetSubDeviceInfos;
            _devices = devices;
            _highLevelDeviceDetailsLoaded = false;
            _lowLevelDeviceDetailsLoaded = false;
            // The task is created unstarted and only StartGetHighLevelDeviceDetails starts it; a
            // Task can be started once, so a second start call throws.
            _loadDevicesTask = new Task( LoadHighLevelDevices); 
        }

        #region  IDeviceLoadStrategy Impl

        public void StartGetHighLevelDeviceDetails()
        {
            _loadDevicesTask.Start();
        }

        /// <summary>
        /// Blocks until the background load ends, so StartGetHighLevelDeviceDetails must be called
        /// first, or the task never runs and the wait does not return.
        /// </summary>
        public void WaitForGettingHighLevelDeviceDetails()
        {
            WaitForDeviceLoaderTaskToFinish();
        }

        public bool AreHighLevelDeviceDetailsLoaded()
        {
            return _highLevelDeviceDetailsLoaded;
        }

        private void LoadHighLevelDevices()
        {
            foreach (var device in _devices())
            {
                _loadHighLevelDevice(device);
            }
            // Set only after every device went through the loader; if a loader call throws, the
            // flag stays false and the exception surfaces from the wait.
            _highLevelDeviceDetailsLoaded = true;
        }

        #endregion

        #region  ILowLevelDeviceLoadStrategyManager Impl

        public void LoadLowLevelDeviceDetails()
        {
            IEnumerable<SubDeviceInfo> subDeviceInfos = _subDeviceInfos();
            lock (_lock)
            {
                // Inside the lock the loader delegate still runs on several threads at once, so it
                // must cope with concurrent calls.
                Parallel.ForEach(subDeviceInfos, subDeviceInfo => { _loadLowLevelDevice(subDeviceInfo); });
            }            
            _lowLevelDeviceDetailsLoaded = true;

        }

        public bool AreLowLevelDeviceDetailsLoaded()
        {
            return _lowLevelDeviceDetailsLoaded;
        }

        public void LoadLowLevelDevice(string deviceName, string deviceFamily)
        {
            lock (_lock)
            {
                _loadLowLevelDevice(new SubDeviceInfo(deviceName, deviceFamily));
            }
        }

        #endregion

        private void WaitForDeviceLoaderTaskToFinish()
        {
            try
            {
                _loadDevicesTask.Wait();
            }
            catch (AggregateException ex)
            {
                // Rethrows only the first inner exception, so callers catch the loader's own
                // exception type and not AggregateException.
                throw ex.Flatten().InnerExceptions[0];
            }
        }

        private IEnumerable<SubDeviceInfo> GetSubDeviceInfos()
        {
            return _devices().Select(device => new SubDeviceInfo(device.Name, device.Summary.Family));
        }
    }
}
