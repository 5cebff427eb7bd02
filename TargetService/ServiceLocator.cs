// The trace service as the service locator hands it out; its contract lives here, beside the target service.
namespace ObvaFen.Services
{
    public static class TraceServiceLocator
    {
        extension(ATServiceProvider)
        {
            public static ITraceService TraceService => ATServiceProvider.GetService<STraceService, ITraceService>();
            public static Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService2 TargetService2 => ATServiceProvider.GetService<STargetService, Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService2>();
        }
    }
}
