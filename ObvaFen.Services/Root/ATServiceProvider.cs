// The service locator: hands out the services that packages register with the host.
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using ObvaFen.Services.Tool;

namespace ObvaFen.Services
{
    /// <summary>
    /// Every lookup goes through the host's global service provider (or the one a host without a
    /// shell set), so a service is the one that its package promoted to the host, or null while no
    /// package provides it.
    /// </summary>
    public class ATServiceProvider
    {
        /// <summary>
        /// The class has only static members, so this single instance holds no state; Instance
        /// always returns the same object.
        /// </summary>
        private static readonly ATServiceProvider instance = new ATServiceProvider();

        public static ATServiceProvider Instance()
        {
            return instance;
        }

        /// <summary>
        /// One static field for the whole process: it is null until SetServiceProvider runs, and
        /// setting it back to null makes lookups use the shell's global provider again.
        /// </summary>
        private static System.IServiceProvider serviceProvider;

        public static void SetServiceProvider(System.IServiceProvider provider)
        {
            serviceProvider = provider;
        }

        public static System.IServiceProvider GetServiceProvider()
        {
            // With no provider set, the shell's global provider answers every lookup.
            return serviceProvider ?? ServiceProvider.GlobalProvider;
        }

        public static I GetService<S, I>() where I : class
        {
            // S is only the key, passed as typeof(S); the as cast gives null both when nothing is
            // registered under S and when the registered object does not implement I. For example,
            // GetService<SPackService, IPackService>() asks for typeof(SPackService) and returns
            // that object only if it is an IPackService.
            return GetServiceProvider().GetService(typeof(S)) as I;
        }

        public static IStatusReportService StatusService
        {
            // Nothing is cached: each read repeats the lookup, so two reads may differ if a
            // package registers in between; read it once into a local before testing for null, as
            // Logger does.
            get { return GetService<SStatusReportService, IStatusReportService>(); }
        }

        public static IDialogService DialogService
        {
            get { return GetService<SDialogService, IDialogService>(); }
        }

        public static IToolchainService ToolchainService
        {
            get { return GetService<SToolchainService, IToolchainService>(); }
        }

        public static IStudioEventsService EventsService
        {
            get { return GetService<SStudioEventsService, IStudioEventsService>(); }
        }

        public static INotificationService NotificationService
        {
            get { return GetService<SNotificationService, INotificationService>(); }
        }

        public static IDeviceInfoService DeviceService
        {
            get { return GetService<SDeviceInfoService, IDeviceInfoService>(); }
        }

        public static IPackService PackService
        {
            get { return GetService<SPackService, IPackService>(); }
        }

        public static IToolInfoService ToolService
        {
            get { return GetService<SToolService, IToolInfoService>(); }
        }

        public static IMakeFileBuilderService MakeBuilderService
        {
            get { return GetService<SMakeFileBuilderService, IMakeFileBuilderService>(); }
        }

        public static IDeviceSupportService DeviceSupportService
        {
            get { return GetService<SDeviceSupportService, IDeviceSupportService>(); }
        }

        public static IStartPageMRUList StartPageMRUListService
        {
            get { return GetService<SStartPageMRUList, IStartPageMRUList>(); }
        }

        /// <summary>
        /// The key is typeof(SDataBreakpointService), whose Guid attribute fixes the GUID that type
        /// carries.
        /// </summary>
        public static IDataBreakpointService DataBreakpointService
        {
            get { return GetService<SDataBreakpointService, IDataBreakpointService>(); }
        }

        public static IAsfService AsfService
        {
            get { return GetService<SAsfService, IAsfService>(); }
        }

        public static IStudioInfoService StudioInfoService
        {
            get { return GetService<SStudioInfoService, IStudioInfoService>(); }
        }
    }
}
