/*
 * Builds, once per instance, the list of device folders offered by installed part packs. For each
 * pack whose property file defines the device key, the pack's installed path is joined with that
 * relative value. DiscoverPath fills the list on its first call and returns the same list
 * afterwards, so this instance never sees packs added later.
 */
using System.Collections.Generic;
using Teltarex.AvrStudioInfoService.DeviceSupportService;
using ObvaFen.Services;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService.ConcreteTypes
{
    public class DevicesDiscoverer : AbstractDiscoverer
    {
        private List<string> _ppdevicepathlist = null;

        public DevicesDiscoverer()
        {
            _ppdevicepathlist = null;
        }

        private void GenerateDevicePath()
        {
            _ppdevicepathlist = new List<string>();
            if (PartPackManager.PartPackExtensionsList != null)
            {
                foreach (var ppextension in PartPackManager.PartPackExtensionsList)
                {
                    string ppDeviceRelPath = ppextension.PPackProperties.Get("com.teltarex.hil.core.partpack_devices");
                    if (ppDeviceRelPath != null)
                    {
                        // Plain string concatenation, not Path.Combine, so the relative value must
                        // supply its own separator; for example, a pack folder "pack" and the
                        // value "/devices" give "pack/devices".
                        _ppdevicepathlist.Add(ppextension.PartPackInstalledPath + ppDeviceRelPath);
                    }
                }
            }
        }

        public override IEnumerable<string> DiscoverPath()
        {
            if (_ppdevicepathlist == null)
            {
                GenerateDevicePath();
            }

            return _ppdevicepathlist;
        }
    }
}
