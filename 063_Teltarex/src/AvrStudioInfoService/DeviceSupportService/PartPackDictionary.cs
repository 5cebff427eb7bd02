/*
 * Keys part-pack extensions by device name, using a comparer chosen by the caller. GetKeyForItem
 * hands DictionaryEx the pack's whole DeviceList, and the service then looks packs up by any
 * single device name.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Utils.ExtendtedDataStructure;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService
{
    public class PartPackDictionary : DictionaryEx<string, PartPackExtension>
    {
        public PartPackDictionary(IEqualityComparer<string> equalityComparer)
            : base(equalityComparer)
        { }

        protected override IList<string> GetKeyForItem(PartPackExtension item)
        {
            return item.DeviceList;
        }
    }
}
