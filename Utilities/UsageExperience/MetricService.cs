// The usage-metrics service contract: packages record named events with their properties. Metrics
// are kept by the service that provides it; nothing here sends them anywhere.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Teltarex.AVRStudio.Branding.UsageExperiencePackage
{
    public interface SMetricService
    {
    }

    public interface IMetricService
    {
        Task LogAsync(string eventName, Dictionary<string, string> properties);
    }
}
