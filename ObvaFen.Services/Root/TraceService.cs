// The trace service's id; its contract is the target service's, next to the trace sessions it makes.
namespace ObvaFen.Services
{
    public interface STraceService
    {
    }
}
