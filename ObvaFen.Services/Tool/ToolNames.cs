/*
 * String constants give one spelling for tool names, interface names and types, and property keys,
 * so lookups don't repeat literals. Interface names keep mixed casing such as "JTAG" and
 * "debugWIRE", while interface types are all lowercase and split JTAG into several families. The
 * ToolConstants keys name per-interface clocks and daisy-chain settings, then board properties.
 * BootProtection is the only enum here.
 */
namespace ObvaFen.Services.Tool
{
    /// <summary>
    /// Names of the programming and debugging interfaces, as tool and device files give them.
    /// </summary>
    public static class ToolDeviceInterfaceName
    {
        /// <summary>
        /// The == operator on strings compares ordinally and is case-sensitive, so "Jtag" does not
        /// equal Jtag, whose value is "JTAG".
        /// </summary>
        public const string None = "None";
        public const string Jtag = "JTAG";
        public const string Isp = "ISP";
        public const string Pdi = "PDI";
        public const string Updi = "UPDI";
        public const string DebugWire = "debugWIRE";
        public const string AWire = "aWire";
        public const string Swd = "SWD";
        public const string Hvpp = "HVPP";
        public const string Hvsp = "HVSP";
    }

    /// <summary>
    /// Interface types: a tool interface serves a device interface of a type in its type list.
    /// </summary>
    public static class ToolDeviceInterfaceType
    {
        /// <summary>
        /// The single name JTAG corresponds to four types here, from megajtag to cortexjtag. Tpi,
        /// UsbSerial and Serial have no entry in ToolDeviceInterfaceName, so names and types do not
        /// map one to one.
        /// </summary>
        public const string None = "none";
        public const string Isp = "isp";
        public const string Hvpp = "hvpp";
        public const string Hvsp = "hvsp";
        public const string Pdi = "pdi";
        public const string Updi = "updi";
        public const string JtagMega = "megajtag";
        public const string JtagXmega = "xmegajtag";
        public const string JtagAvr32 = "avr32jtag";
        public const string JtagCortex = "cortexjtag";
        public const string AWire = "awire";
        public const string DebugWire = "debugwire";
        public const string Tpi = "tpi";
        public const string Swd = "swd";
        public const string UsbSerial = "usbserial";
        public const string Serial = "serial";
    }

    /// <summary>
    /// Tool names, as the tool description files give them.
    /// </summary>
    public static class ToolName
    {
        /// <summary>
        /// These are names, not tool types. The simulator's type is the separate dotted string in
        /// ToolBundleName.
        /// </summary>
        public const string Simulator = "Simulator";
        public const string JtagIce3 = "JtagIce3";
        public const string PowerDebugger = "PowerDebugger";
        public const string Stk500 = "Stk500";
        public const string Stk600 = "Stk600";
        public const string Qt600 = "Qt600";
        public const string MicroEmbeddedDebugger = "MicroEmbeddedDebugger";
        public const string NEmbeddedDebugger = "NEmbeddedDebugger";
        public const string SamIce = "SamIce";
        public const string MegaDfu = "MegaDfu";
        public const string Flip = "Flip";
    }

    /// <summary>
    /// Tool types.
    /// </summary>
    public static class ToolBundleName
    {
        /// <summary>
        /// The simulator's type is the only one listed here.
        /// </summary>
        public const string Simulator = "com.teltarex.avrdbg.tool.simulator";
    }

    /// <summary>
    /// Keys of the tool and board properties.
    /// </summary>
    public static class ToolConstants
    {
        /// <summary>
        /// Separate JTAG keys hold the programming and debugging clocks. PDI, UPDI, ISP and SWD
        /// each have one clock key. aWire uses a maximum baud key and debugWIRE a clock divider key
        /// instead.
        /// </summary>
        public const string TOOL_INTERFACE_JTAG_PROG_CLOCK = "JtagProgClock";
        public const string TOOL_INTERFACE_JTAG_DEBUG_CLOCK = "JtagDbgClock";
        public const string TOOL_INTERFACE_JTAG_USE_EXT_RESET = "JtagUseExtReset";
        public const string TOOL_INTERFACE_JTAG_IN_CHAIN = "JtagInChain";
        public const string TOOL_INTERFACE_JTAG_DEVS_BEFORE = "JtagDevsBefore";
        public const string TOOL_INTERFACE_JTAG_DEVS_AFTER = "JtagDevsAfter";
        public const string TOOL_INTERFACE_JTAG_IBITS_BEFORE = "JtagIBitsBefore";
        public const string TOOL_INTERFACE_JTAG_IBITS_AFTER = "JtagIBitsAfter";
        public const string TOOL_INTERFACE_PDI_CLOCK = "PdiClock";
        public const string TOOL_INTERFACE_UPDI_CLOCK = "UpdiClock";
        public const string TOOL_INTERFACE_ISP_CLOCK = "IspClock";
        public const string TOOL_INTERFACE_SWD_CLOCK = "SwdClock";
        public const string TOOL_INTERFACE_AWIRE_MAX_BAUD = "AWireMaxBaud";
        public const string TOOL_INTERFACE_DEBUGWIRE_CLOCK_DIV = "DebugWireClockDiv";
        /// <summary>
        /// TargetVoltage is the only board key without a tool prefix. The STK600 keys give each of
        /// its two ARef channels both a setpoint and a voltage.
        /// </summary>
        public const string BOARD_PROP_TARGET_VOLTAGE = "TargetVoltage";
        public const string BOARD_PROP_STK500TOOL_AREF_VOLTAGE = "Stk500ArefVoltage";
        public const string BOARD_PROP_STK500TOOL_CLOCK_FREQUENCY = "Stk500ClockFrequency";
        public const string BOARD_PROP_STK600TOOL_AREF0_SETPOINT = "Stk600Aref0Setpoint";
        public const string BOARD_PROP_STK600TOOL_AREF0_VOLTAGE = "Stk600Aref0Voltage";
        public const string BOARD_PROP_STK600TOOL_AREF1_SETPOINT = "Stk600Aref1Setpoint";
        public const string BOARD_PROP_STK600TOOL_AREF1_VOLTAGE = "Stk600Aref1Voltage";
        public const string BOARD_PROP_STK600TOOL_CLOCK_FREQUENCY = "Stk600ClockFrequency";
        public const string BOARD_PROP_STK600TOOL_VTG_SETPOINT = "Stk600VtgSetpoint";
        public const string BOARD_PROP_STK600TOOL_ROUTINGCARD_ID = "Stk600RoutingCardId";
        public const string BOARD_PROP_STK600TOOL_SOCKETCARD_ID = "Stk600SocketCardId";
    }

    /// <summary>
    /// Unchanged is first, so default(BootProtection) and the value 0 both mean Unchanged.
    /// </summary>
    public enum BootProtection
    {
        Unchanged,
        BootFromRom,
        BootFromFlash
    }
}
