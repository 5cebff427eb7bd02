/*
 * Wraps a device provider from the pack manager wrapper so that device lookups reach the wrapped
 * instance, whether by name, by pack and version, or across the latest pack versions. Any failure
 * is rethrown as PackException with the original as its inner exception. Each message names what
 * was asked for, so a log shows which device or pack failed.
 */
namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProxyPackManager
{
    using TeltarexPackManagerWrapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class PackDeviceProviderProxy : IPackDeviceProvider
    {
        private readonly IPackDeviceProvider _packDeviceProviderHandle;
        /// <summary>
        /// Joins pack name and version for messages; for example, pack "P" with version "1.2" reads
        /// "P;1.2".
        /// </summary>
        private const string PackNameFormat = "{0};{1}";

        public PackDeviceProviderProxy(IPackDeviceProvider packDeviceProvider)
        {
            _packDeviceProviderHandle = packDeviceProvider;
        }

        public IEnumerable<IPack> getListOfPacks(string deviceName)
        {
            throw new System.NotImplementedException();
        }

        public IDevice getDeviceFromFixedPackVersion(string deviceName, string packName, string packVersion)
        {
            try
            {
                return _packDeviceProviderHandle.getDeviceFromFixedPackVersion(deviceName, packName, packVersion);
            }
            catch (Exception exception)
            {
                // The combined name is built only after the call has failed, so a successful call
                // does no formatting.
                string packCombinedName = string.Format(PackNameFormat, packName,packVersion);
                throw new PackException(string.Format("Failed to get device info from Pack Manager - {0} in the pack {1}",deviceName,packCombinedName), exception);
            }
        }

        public IDevice getDeviceFromLatestPackVersion(string deviceName)
        {
            try
            {
                return _packDeviceProviderHandle.getDeviceFromLatestPackVersion(deviceName);
            }
            catch (Exception exception)
            {
                // Only the device name is known here, because no pack or version is passed.
                throw new PackException(string.Format("Failed to get device info from Pack Manager - {0}",deviceName), exception);
            }
        }

        public IEnumerable<IDevice> getDeviceList(string packName, string packVersion, string vendor)
        {
            try
            {
                return _packDeviceProviderHandle.getDeviceList(packName, packVersion, vendor);
            }
            catch (Exception exception)
            {

                // The message names the pack and version but not the vendor filter that was also
                // passed.
                throw new PackException(string.Format("Failed to get device list from Pack Manager - {0},{1}",packName, packVersion), exception);
            }
        }

        public IEnumerable<IDevice> getDeviceListFromFixedPackVersion(string packName, string packVersion)
        {
            try
            {
                return _packDeviceProviderHandle.getDeviceListFromFixedPackVersion(packName, packVersion);
            }
            catch (Exception exception)
            {
                // caller must catch
                string packCombinedName = string.Format(PackNameFormat, packName,packVersion);
                throw new PackException(string.Format("Failed to get available devices from Pack Manager in the pack {0}", packCombinedName), exception);
            }
        }

        public IEnumerable<IDevice> getDeviceListFromLatestPackVersion()
        {
            try
            {
                return _packDeviceProviderHandle.getDeviceListFromLatestPackVersion();
            }
            catch (Exception exception)
            {
                // There are no arguments to report, so the message is fixed.
                throw new PackException("Failed to get available devices from Pack Manager", exception);
            }
        }
    }
}
