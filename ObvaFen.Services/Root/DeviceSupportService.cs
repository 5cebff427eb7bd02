// The device support service: device, tool and resource paths from the installed part packs.
using System.Collections.Generic;
using System.Linq;

namespace ObvaFen.Services
{
    public interface SDeviceSupportService
    {
    }

    public interface IDeviceSupportService
    {
        bool IsPartPackSupportedDevice(string deviceName);
        IEnumerable<string> GetPartPackToolsPath();
        IEnumerable<string> GetResources(string deviceName, string resourceName);
    }

    public interface IPartPackExtension
    {
        string PartPackInstalledPath { get; }
    }

    /// <summary>
    /// Finds the folders of one kind of part-pack content; finds none unless overridden.
    /// </summary>
    public abstract class AbstractDiscoverer
    {
        public virtual IEnumerable<string> DiscoverPath()
        {
            return Enumerable.Empty<string>();
        }
    }

    public abstract class AbstractDeviceSupportServiceFactory
    {
        public abstract AbstractDiscoverer CreateDevicesDiscoverer();
        public abstract AbstractDiscoverer CreateToolsDiscoverer();
        public abstract AbstractDiscoverer CreateModelsDiscoverer();
    }
}
