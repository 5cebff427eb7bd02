using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// Converter which can convert ATS4 memory settings to ATS5 memory settings
    /// </summary>
    public interface IAVRStudio4To5MemorySettingsConverter
    {
        /// <summary>
        /// Configures the converter with the specified AVR Studio 4 memory settings
        /// </summary>
        /// <param name="data">AVR Studio 4 settings</param>
        void SetAVRStudio4MemorySettings(IAVRStudio4MemorySettings data);

        /// <summary>
        /// Converts the Configured AVR Studio 4 settings to AVR Studio 5 supported ones and
        /// Updates the provided AVR Studio 5 toolchain
        /// </summary>
        /// <param name="linkerOptions">ATS5 Linker Options toolchain which will be updated</param>
        void Convert(LinkerOptions linkerOptions);
    }
}
