/*
 * Holds a DGI kit's serial number and board name as values fixed at construction. The kit type is
 * always Dgi, so callers that work through IKitInfo can tell this kit apart from HID kits.
 */
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    internal class DGIKitInfo : IKitInfo
    {
        public DGIKitInfo(string serialNumber, string boarName)
        {
            SerialNumber = serialNumber;
            BoardName = boarName;
            KitType = KitType.Dgi;
        }

        public string SerialNumber { get; private set; }

        public string BoardName { get; private set; }

        public KitType KitType { get; private set; }
    }
}
