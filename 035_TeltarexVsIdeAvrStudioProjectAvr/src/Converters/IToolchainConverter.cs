using ProjectImporter.Core.ProjectConfig;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// Exposes the AVR Studio 4 to AVR Studio 5 converter conversion methods
    /// </summary>
    public interface IToolchainConverter
    {

        /// <summary>
        /// Converts the data from AVR Studio 4 format to AVR Studio 5 format (toolchain options)
        /// </summary>
        /// <returns>ToolchainOptions</returns>
        AVRStudio5ToolchainOptions Convert();
    }
}
