// The trace service's id; its contract is the target service's, next to the trace sessions it makes.
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    [Guid("702aa3d7-fda9-412f-80a3-832515a71801")]
    public interface STraceService
    {
    }
}
