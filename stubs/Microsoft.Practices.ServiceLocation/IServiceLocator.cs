// Stand-in for the service locator contract under its first namespace (outside code, not served under
// this namespace): it is the served CommonServiceLocator contract, which does the work.
namespace Microsoft.Practices.ServiceLocation
{
    public interface IServiceLocator : CommonServiceLocator.IServiceLocator
    {
    }
}
