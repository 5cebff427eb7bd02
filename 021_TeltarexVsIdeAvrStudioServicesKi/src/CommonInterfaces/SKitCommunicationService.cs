using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces
{
    /// <summary>
    /// The kit communication service's id.
    /// </summary>
    [Guid("6B0E3C61-8F38-4D8E-9A64-4C8D1B1E5A27")]
    public interface SKitCommunicationService
    {
    }
}
