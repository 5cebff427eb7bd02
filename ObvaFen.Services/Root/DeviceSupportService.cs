// The device support service: device, tool and resource paths from the installed part packs.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    [Guid("6eb25f6e-3c2e-49e3-b2b8-6eeb9780340d")]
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
