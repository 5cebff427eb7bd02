/*
 * Plain data holder implementing IDeviceBook, with a settable title and name.
 */
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal class DeviceBook : IDeviceBook
    {
        public string Title { get; set; }
        public string Name { get; set; }
    }
}
