/*
 * Gathers the enabled Visual Studio extensions of the part-pack type into one static list of
 * PartPackExtension objects, sorted from highest to lowest version. The list is built in the
 * static constructor and again on each read of PartPackExtensionsList while it is still null, so a
 * read made before the extension manager is available is retried later. Creating each entry reads
 * that pack's files through the PartPackExtension constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.ExtensionManager;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService
{
    public static class PartPackManager
    {
        private static List<PartPackExtension> _ppextensionlist = null;

        static PartPackManager()
        {
            GeneratePPExtensionList();
        }

        private static void GeneratePPExtensionList()
        {
            IVsExtensionManager manager = ATServiceProvider.GetService<SVsExtensionManager, IVsExtensionManager>();
            // Without the extension manager service, the list stays null; the property below then
            // returns an empty sequence and retries on its next read.
            if (manager == null)
            {
                return;
            }

            // Only extensions of the "TeltarexPartPack" type are treated as device packs.
            IEnumerable<IInstalledExtension> extnEnumerable = manager.GetEnabledExtensions("TeltarexPartPack");
            if (extnEnumerable != null && extnEnumerable.Any())
            {
                List<PartPackExtension> ppList = new List<PartPackExtension>();
                extnEnumerable.ForEach(extn =>
                {
                    PartPackExtension ppExtn = new PartPackExtension(
                                extn.Header.Name,
                                extn.Header.Identifier,
                                extn.Header.Author,
                                extn.Header.Version,
                                extn.InstallPath,
                                extn.Header.AllUsers,
                                extn.Header.InstalledByMsi);
                    ppList.Add(ppExtn);
                });

                if (ppList.Any())
                {
                    // Version compares component by component as numbers, so versions 1.2, 2.0 and
                    // 1.10 come out as 2.0, 1.10, 1.2.
                    _ppextensionlist = new List<PartPackExtension>(ppList.OrderByDescending(ppExtn => ppExtn.PartPackVersion));
                }
            }
        }

        public static IEnumerable<PartPackExtension> PartPackExtensionsList
        {
            get
            {
                if (_ppextensionlist == null)
                {
                    GeneratePPExtensionList();
                }

                // Never returns null; DeviceSupportService relies on this when it calls Any()
                // directly.
                return _ppextensionlist ?? Enumerable.Empty<PartPackExtension>();
            }
        }
    }
}
