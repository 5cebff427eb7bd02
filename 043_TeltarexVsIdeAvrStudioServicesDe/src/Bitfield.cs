using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Bitfield in IOREG
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Bitfield : IBitfield
    {
        /// <summary>
        /// Name of the bitfield.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Caption of the bitfield.
        /// </summary>
        public string Caption { get; internal set; }

        /// <summary>
        /// The bit-mask to manipulate the bitfield.
        /// </summary>
        public uint Mask { get; internal set; }

        /// <summary>
        /// Key used to look up and fill Values, which stays null until it is resolved.
        /// </summary>
        internal string ValuesKey { get; set; }


        /// <summary>
        /// Value group of the bitfield.
        /// </summary>
        public IValueGroup Values { get; internal set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
