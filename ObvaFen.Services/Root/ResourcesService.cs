// The resources service: which debug resources of the current target are in use, and by whom.
using System.Collections.Generic;

namespace ObvaFen.Services
{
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
