using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Represents valid operation mode of the device.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Mode : IMode
    {
        /// <summary>
        /// Name of the operation mode.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Caption or display name of the operation mode.
        /// </summary>
        public string Caption { get; internal set; }

        /// <summary>
        /// The exact string representation of bitfield item describing the operation mode.&lt;bitfield name="Qualifier" value="000000100003101f"/&gt; &lt;bitfield name="Op Mode" value="00000001"/&gt; 
        /// </summary>
        public string Qualifier { get; internal set; }

        /// <summary>
        /// The mask or bit-pattern to uniquely identify operational mode&lt;bitfield name="Qualifier" value="000000100003101f" mask="1f"/&gt;
        /// </summary>
        public string QualifierMask { get; internal set; }

        /// <summary>
        /// The value of the string (specified in Qualifier property) which will be used to identify operational mode.
        /// </summary>
        public string QualifierValue { get; internal set; }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="org">The original mode to clone from.</param>
        public Mode(IMode org)
        {
            // Copies the string references only, so the clone and the original share the same
            // string values.
            Name = org.Name;
            Caption = org.Caption;
            Qualifier = org.Qualifier;
            QualifierMask = org.QualifierMask;
            QualifierValue = org.QualifierValue;
        }

        /// <summary>
        /// All properties are left null until set by the reader.
        /// </summary>
        public Mode()
        {
        }
    }
}
