/*
 * Wraps the toolchain options for one configuration as either general project options or assembler
 * options; each constructor sets one property and leaves the other null.
 */
using ObvaFen.Extensibility.Toolchain; 

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5ToolchainOptions
    {
        public ProjectToolchainOptions ToolchainOptions { get; private set; }
        public AssemblerToolchainOptions AssemblerOptions { get; private set; }

        public AVRStudio5ToolchainOptions(ProjectToolchainOptions toolChainOptions)
        {
            this.ToolchainOptions = toolChainOptions; 
        }

        public AVRStudio5ToolchainOptions(AssemblerToolchainOptions assemblerOptions)
        {
            this.AssemblerOptions = assemblerOptions; 
        }
    }
}
