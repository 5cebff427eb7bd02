/*
 * Bundles the target, tool-information and device services fetched from ATServiceProvider when an
 * instance is built, with two public target lists for callers to fill. The services are readonly
 * and fixed at construction, while both lists start as null.
 */
using System.Collections.Generic;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using TargetService = ObvaFen.Services.STargetService;
using TargetServiceTI = Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade
{
    public class ProgrammingData
    {
        public readonly TargetServiceTI TargetService;
        public readonly IToolInfoService ToolInfoService;
        public readonly IDeviceInfoService DeviceService;

        public List<Target> Targets;
        public List<Target> Tools;

        public ProgrammingData()
        {
            TargetService = ATServiceProvider.GetService<TargetService, TargetServiceTI>();
            ToolInfoService = ATServiceProvider.ToolService;
            DeviceService = ATServiceProvider.DeviceService;
        }
    }
}
