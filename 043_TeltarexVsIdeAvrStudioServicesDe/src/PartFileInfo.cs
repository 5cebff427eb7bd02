using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Part file info
    /// <seealso cref="IPartFileInfo"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class PartFileInfo : IPartFileInfo
    {
        /// <summary>
        /// Schema revision used to create file.
        /// </summary>
        public string SchemaRevision { get; internal set; }

        /// <summary>
        /// Part file version.
        /// </summary>
        public string FileVersion { get; internal set; }

        /// <summary>
        /// Qualification status of the device database for the device.
        /// </summary>
        public string QualificationStatus { get; internal set; }

        /// <summary>
        /// Last updated
        /// </summary>
        public string LastUpdated { get; internal set; }
    }
}
