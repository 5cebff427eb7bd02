/*
 * Maps each service type registered by the package to a service object.
 * StudioServiceProvider.ResolveService calls it whenever the shell asks the package for one of
 * those services. Every branch constructs a new object except the status report service, which
 * comes from GetInstance. An unknown type ends in an exception that names the type.
 */
using System;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.TraceService;

namespace Teltarex.AvrStudioInfoService
{
    /// <summary>
    /// Used to create the instances of the services provided by the package.
    /// </summary>
    internal class ServiceFactory
    {
        internal static object Resolve(Type type)
        {
            if (type == typeof(SDialogService))
                return new Teltarex.VsIde.Common.DialogService.DialogService(StudioServiceProvider.Instance);

            if (type == typeof(SStudioInfoService))
                return new StudioInfoServiceImpl();

            if (type == typeof(SDeviceSupportService))
                return new Teltarex.AvrStudioInfoService.DeviceSupportService.DeviceSupportService(
                    Teltarex.AvrStudioInfoService.DeviceSupportService.ConcreteTypes.DeviceSupportServiceFactory.Instance());

            if (type == typeof(SStudioEventsService))
                return new Teltarex.EventsService.StudioEventsServiceImpl();

            if (type == typeof(SToolchainService))
                return new Teltarex.VsIde.AvrStudio.ToolchainProvider.ToolchainService();

            if (type == typeof(SStatusReportService))
                return Teltarex.Common.StatusService.StatusReportService.GetInstance();

            if (type == typeof(STraceService))
                return new Teltarex.VsIde.AvrStudio.TraceService.TraceService();

            if (type == typeof(SResourcesService))
                return new ObvaFen.Services.ResourcesService.ResourcesService();

            if (type == typeof(STargetService))
                return new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService(
                    ATServiceProvider.GetService<Teltarex.VsIde.AvrStudio.Services.BackendService.SBackendService, Teltarex.VsIde.AvrStudio.Services.BackendService.IBackendService>())
                    { ToolInfoService = ATServiceProvider.ToolService };

            throw new Exception(string.Format("Teltarex Studio was unable to create an instance for the requested service. {0}", type.ToString()));
        }
    }
}
