/*
 * Settable string properties implementing IDevicePrerequisite that hold the fields of one device
 * prerequisite, with no logic or checks of their own.
 */
using System;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal class DevicePrerequisite : IDevicePrerequisite
    {
        public string Component { get; set; }
        public string Context { get; set; }
        public string Msi { get; set; }
        public string Pack { get; set; }
        public string ProcessName { get; set; }
        public string TCompiler { get; set; }
        public string Version { get; set; }
        public string Vsix { get; set; }
    }
}
