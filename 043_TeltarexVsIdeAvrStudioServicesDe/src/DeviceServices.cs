/*
 * Exposes device queries over a device loader: it filters devices by family, signature or ID,
 * lists names, families and platforms, and returns summaries. SubDeviceInfo pairs a device name
 * with its family name and is what the loader and parser receive to load one device.
 * DeviceInfoService forwards each query to the loader, which waits for background loading, and
 * then applies LINQ filters to the results. The first constructor builds its own loader from
 * options; the second takes a supplied loader and keeps no options.
 */
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Extensibility.Toolchain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	public class SubDeviceInfo
	{
		public SubDeviceInfo(string deviceName, string deviceFamilyName)
		{
			DeviceName = deviceName;
			DeviceFamilyName = deviceFamilyName;
		}

		public string DeviceName
		{
			get;
            internal set;
		}
		public string DeviceFamilyName
		{
			get;
            internal set;
		}
	}

	public class DeviceInfoService : IDeviceInfoService,SDeviceInfoService
	{
		#region SDeviceInfoService specific 

		IDeviceLoader deviceLoader;
		/// <summary>
		/// Throws InvalidOperationException when no loader is set, so a null loader given to the
		/// second constructor fails at the first query rather than with a null reference.
		/// </summary>
		private IDeviceLoader DeviceLoader
		{
			get
			{
                if(deviceLoader == null)
                {
                    throw new InvalidOperationException("Device Loader is invalid.");
                }
                return deviceLoader;
			}
			set
			{
				deviceLoader = value;
			}
		}

		private readonly DeviceServiceOptions options;

        public DeviceInfoService(IServiceProvider sp, DeviceServiceOptions options)
		{
			this.options = options;
            DeviceLoader = new DeviceLoader(options);
		}

        public DeviceInfoService(IDeviceLoader deviceLoader)
        {
            this.options = null;
            DeviceLoader = deviceLoader;
        }
		#endregion

		#region IDeviceInfoService Specific
		public IEnumerable<IDevice> GetDevices()
		{
			return DeviceLoader.GetDevices();
		}

        public IEnumerable<IDevice> GetDevices(IEnumerable<string> families)
        {
			// A null or empty family list is rejected with ArgumentException instead of returning
			// an empty result.
			if (families == null || !families.Any())
			{
				throw new System.ArgumentException("Argument can not be null or empty", "families");
			}
            return DeviceLoader.GetDevices().Where(device => families.Contains(device.Family));
        }

        public IEnumerable<IDevice> GetDevices(DeviceSignatures signatures)
        {
			if (signatures == null)
			{
				throw new System.ArgumentException("Argument can not be null or empty", "signatures");
			}
            return DeviceLoader.GetDevices().Where(signatures.MatchesDevice);
        }

		public IEnumerable<string> GetDevicesAsString()
        {
            return DeviceLoader.GetDeviceNames();
        }

        public IEnumerable<string> GetDevicesAsString(IEnumerable<string> families)
        {
			if (families == null || !families.Any())
			{
				throw new System.ArgumentException("Argument can not be null or empty", "families");
			}
            return DeviceLoader.GetDevices().Where(device => families.Contains(device.Family))
                .Select(device => device.Name);
        }

        public IDevice GetDeviceFromName(string name)
        {
			// Null or empty names return null without touching the loader, so no background load
			// is awaited.
			if(!string.IsNullOrEmpty(name))
			{
				return DeviceLoader.GetDevice(name);
			}
			return null;
		}

        public IDevice GetDeviceFromDeviceId(uint id)
        {
			// ID zero returns null. Any other ID returns the first device, in loader order, whose
			// signature equals it.
			if (id > 0)
			{
				foreach (IDevice device in DeviceLoader.GetDevices().Where(device => device.Signature == id))
				{
					return device;
				}
			}
			return null;
        }

		public IDevice GetDeviceFromJtagId(uint jtagId)
		{
			if (jtagId > 0)
			{
				foreach (IDevice device in DeviceLoader.GetDevices().Where(device => device.MatchesJtagId(jtagId)))
				{
					return device;
				}
			}
			return null;
		}

		public IEnumerable<string> GetFamilies()
        {
            return DeviceLoader.GetDeviceSummary().Select(x => x.Family).Distinct();
        }

		[Obsolete]
		public DeviceFamilyType GetDeviceFamilyType(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentException("Argument can not be null or empty", "deviceFamily");
			}

            // This method only validates the name; every valid name maps to
            // default(DeviceFamilyType), so GetDeviceFamilyTypes yields at most one value.
            return default(DeviceFamilyType);
		}

		public Platforms GetPlatform(string name)
		{
			return DeviceUtil.GetPlatformFromArch(this.GetDeviceFromName(name).Architecture);
		}

		public Platforms GetPlatformFromFamilyName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentException("Argument can not be null or empty", "deviceFamily");
			}

            // A family missing from the mapper yields the default KeyValuePair, so the result is
            // default(Platforms) rather than an exception.
            return DeviceLoader.GetDeviceFamilyCoreMapper().Where(aggregator => aggregator.Key == name).FirstOrDefault().Value;
		}

        [Obsolete]
        public IEnumerable<DeviceFamilyType> GetDeviceFamilyTypes()
		{
			return GetFamilies().Select(GetDeviceFamilyType).Distinct();
		}

        public IEnumerable<IDeviceSummary> GetDeviceSummaries()
        {
            return DeviceLoader.GetDeviceSummary();
        }

        public IDeviceSummary GetDeviceSummary(string deviceName)
        {
            return DeviceLoader.GetDeviceSummary(deviceName);
        }

        public IEnumerable<Platforms> GetPlatforms
        {
            get
            {
                // Each distinct family is mapped to its platform, and then Distinct removes
                // repeated platforms.
                return GetFamilies().Select(GetPlatformFromFamilyName).Distinct();
            }
        }

		public IDeviceServiceOptions GetDeviceServiceOptions()
		{
			return options;
		}
        #endregion
    }
}
