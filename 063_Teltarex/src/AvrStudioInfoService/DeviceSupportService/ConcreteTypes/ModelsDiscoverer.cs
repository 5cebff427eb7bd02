/*
 * Model discoverer with no members of its own, so all of its behaviour comes from
 * AbstractDiscoverer.
 */
using ObvaFen.Services;


namespace Teltarex.AvrStudioInfoService.DeviceSupportService.ConcreteTypes
{
    public class ModelsDiscoverer : AbstractDiscoverer
    {
    }
}
