// The resources service: which debug resources of the current target are in use, and by whom.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    [Guid("99284d27-ed89-4a42-b727-fa59bec663c3")]
    public interface SResourcesService
    {
    }

    public interface IResourcesService
    {
        IEnumerable<IResourceStatus> QueryDWTResourceStatus();
    }

    public interface IResourceStatus
    {
        string Name { get; }
        bool Used { get; }
        string ConsumerName { get; }
        string ConsumerId { get; }
    }
}
