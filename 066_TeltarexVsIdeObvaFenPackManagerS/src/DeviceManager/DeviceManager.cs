using System.Collections.Generic;

using ObvaFen.Services.Pack;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.DeviceManager
{
	class DeviceManager:IDeviceManager
	{
		readonly object _lock = new object();
		List<PackDeviceInfo> _packDeviceInfos;
		private readonly IPackDeviceProvider _packDeviceProvider;
		/// <summary>
		/// DeviceManager Constructor to initialize the packDeviceProvider
		/// </summary>
		public DeviceManager(IPackDeviceProvider deviceProvider)
		{
			_packDeviceProvider = deviceProvider;
		}
		/// <summary>
		/// Returns a list of available devices listed in the pack service with their PackID and PackVersion
		/// </summary>
		public IEnumerable<PackDeviceInfo> Devices
		{
		    get 
			 {
				// The lock makes concurrent first calls build the list only once. The cached list
				// is returned as is, so later pack installs are not seen.
				lock (_lock)
				{
					if (_packDeviceInfos == null)
					{
						var deviceList = _packDeviceProvider.getDeviceListFromLatestPackVersion();
						_packDeviceInfos = new List<PackDeviceInfo>();
						foreach (IDevice device in deviceList)
						{
							var deviceData = new PackDeviceInfoProvider(device);
							_packDeviceInfos.Add(deviceData.CreatePackDeviceInfo());
						}

					}
					return _packDeviceInfos;
				}
			}
		}
		/// <summary>
		/// Return the folder path containing the pack
		/// </summary>
		public string GetPackPath(string deviceName)
		{
			// Throws NullReferenceException when no installed pack has the device.
			return _packDeviceProvider.getDeviceFromLatestPackVersion(deviceName).PackPath;
		}
		/// <summary>
		/// Return a manager which can check device prequisites
		/// </summary>
		public IDevicePrerequisiteManager GetPrerequisiteManager(string deviceName)
		{
			return new DevicePrerequisitesManager(deviceName);
		}
	}
}
