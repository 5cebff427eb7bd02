/*
 * Data holder implementing IProcessor, with settable string properties for one processor's name,
 * vendor, core and feature fields.
 */
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal class Processor : IProcessor
    {
        public string Name { get; set; }
        public string Vendor { get; set; }
        public string Core { get; set; }
        public string Endian { get; set; }
        public string Fpu { get; set; }
        public string Mpu { get; set; }
        public string Clock { get; set; }
        public string Tz { get; set; }
        public string Dsp { get; set; }
    }
}
