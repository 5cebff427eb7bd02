/*
 * Supplies one shared factory that builds the discoverers used by the device support service: one
 * each for device paths, tool paths and models. The instance is created lazily under a lock, and
 * each Create call returns a new discoverer object, so any path caching lives inside each
 * discoverer rather than here.
 */
using ObvaFen.Services;


namespace Teltarex.AvrStudioInfoService.DeviceSupportService.ConcreteTypes
{
    public class DeviceSupportServiceFactory : AbstractDeviceSupportServiceFactory
    {
        private static readonly object SyncLock = new object();

        private static DeviceSupportServiceFactory _deviceSupportServiceFactoryInstance = null;

        protected DeviceSupportServiceFactory()
        { }

        public static DeviceSupportServiceFactory Instance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both passed the outer test from each creating
            // an instance.
            if (_deviceSupportServiceFactoryInstance == null)
            {
                lock (SyncLock)
                {
                    if (_deviceSupportServiceFactoryInstance == null)
                    {
                        _deviceSupportServiceFactoryInstance = new DeviceSupportServiceFactory();
                    }
                }
            }
            return _deviceSupportServiceFactoryInstance;
        }   

        public override AbstractDiscoverer CreateDevicesDiscoverer()
        {
            return new DevicesDiscoverer();
        }

        public override AbstractDiscoverer CreateToolsDiscoverer()
        {
            return new ToolsDiscoverer();
        }

        public override AbstractDiscoverer CreateModelsDiscoverer()
        {
            return new ModelsDiscoverer();
        }
    }
}
