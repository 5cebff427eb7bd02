/*
 * Holds a tool interface name and a type string. The type is kept only if it is one of a fixed set
 * of known interface types, and otherwise it falls back to None.
 */
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    [ExcludeFromCodeCoverage]
    internal class ToolDeviceInterface : IToolDeviceInterface
    {
        public ToolDeviceInterface()
        {
            // Both start as None, so IsTypeValid is false until SetType receives a known type.
            Name = ToolDeviceInterfaceName.None;
            Type = ToolDeviceInterfaceType.None;
        }
        public string Name { get; internal set; }
        public string Type { get; internal set; }

        internal void SetType(string typeString)
        {
            // String == compares exactly and with case, so text that differs in any way, even only
            // in case, stores None rather than the raw input.
            if (typeString == ToolDeviceInterfaceType.Isp
                || typeString == ToolDeviceInterfaceType.Hvpp
                || typeString == ToolDeviceInterfaceType.Hvsp
                || typeString == ToolDeviceInterfaceType.Pdi
                || typeString == ToolDeviceInterfaceType.Updi
                || typeString == ToolDeviceInterfaceType.JtagMega
                || typeString == ToolDeviceInterfaceType.JtagXmega
                || typeString == ToolDeviceInterfaceType.JtagAvr32
                || typeString == ToolDeviceInterfaceType.JtagCortex
                || typeString == ToolDeviceInterfaceType.AWire
                || typeString == ToolDeviceInterfaceType.DebugWire
                || typeString == ToolDeviceInterfaceType.Tpi
                || typeString == ToolDeviceInterfaceType.Swd
                || typeString == ToolDeviceInterfaceType.UsbSerial
                || typeString == ToolDeviceInterfaceType.Serial
               )

                Type = typeString;
            else
                Type = ToolDeviceInterfaceType.None; // default
        }

        public bool IsTypeValid()
        {
            // Only Type is checked; Name plays no part.
            return Type != ToolDeviceInterfaceType.None;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
