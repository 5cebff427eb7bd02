using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Property class
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Property : IProperty
    {
        /// <summary>
        /// Name of the property
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Value of the property
        /// </summary>
        public string Value { get; internal set; }

        /// <summary>
        /// Returns Name, which is null until it is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
