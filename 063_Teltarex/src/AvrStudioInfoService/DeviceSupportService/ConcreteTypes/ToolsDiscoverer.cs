/*
 * Builds, once per instance, the list of tool folders offered by installed part packs. For each
 * pack whose property file defines the tools key, the pack's installed path is joined with that
 * relative value. DiscoverPath fills the list on its first call and returns the same list
 * afterwards, so this instance never sees packs added later.
 */
using System.Collections.Generic;
using Teltarex.AvrStudioInfoService.DeviceSupportService;
using ObvaFen.Services;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService.ConcreteTypes
{
    public class ToolsDiscoverer : AbstractDiscoverer
    {
        private List<string> _pptoolspathlist = null;

        public ToolsDiscoverer()
        {
            _pptoolspathlist = null;
        }

        private void GenerateToolsPath()
        {
            _pptoolspathlist = new List<string>();
            if (PartPackManager.PartPackExtensionsList != null)
            {
                foreach (var ppextension in PartPackManager.PartPackExtensionsList)
                {
                    string ppToolsRelPath = ppextension.PPackProperties.Get("com.teltarex.hil.core.partpack_tools");
                    if (ppToolsRelPath != null)
                    {
                        // Plain string concatenation, not Path.Combine, so the relative value must
                        // supply its own separator; for example, "pack" and "/tools" give
                        // "pack/tools".
                        _pptoolspathlist.Add(ppextension.PartPackInstalledPath + ppToolsRelPath);
                    }
                }
            }
        }

        public override IEnumerable<string> DiscoverPath()
        {
            if (_pptoolspathlist == null)
            {
                GenerateToolsPath();
            }

            return _pptoolspathlist;
        }
    }
}
