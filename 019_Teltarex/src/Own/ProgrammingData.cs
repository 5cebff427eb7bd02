using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The services the programming dialog works through.
    /// </summary>
    public class ProgrammingData
    {
        public readonly ITargetService targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
        public readonly IToolInfoService toolInfoService = ATServiceProvider.ToolService;
        public readonly IDeviceInfoService deviceService = ATServiceProvider.DeviceService;
    }

    /// <summary>
    /// The pages of the programming dialog.
    /// </summary>
    public enum DialogPageType
    {
        Other,
        ToolInfo,
        InterfaceSettings,
        Memories,
        Fuses,
        Security,
        ElfProgram,
        Productionsignatures,
        OscillatorCalibration
    }

    /// <summary>
    /// Whether a register's shown value was read, changed by the user or is not known.
    /// </summary>
    public enum RegisterStates
    {
        Unknown,
        Valid,
        Modified
    }
}
