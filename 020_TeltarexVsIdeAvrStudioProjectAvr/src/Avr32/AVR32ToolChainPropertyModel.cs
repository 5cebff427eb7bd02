using System;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    /// <summary>
    /// A Interface to describe AVR32 ToolChain Type.
    /// Each tool will implement this independently.
    /// </summary>

    public interface IAVR32ToolChainType
    {
        /// <summary>
        /// Gets the value depending on the properties required.
        /// </summary>
        /// <param name="itemProperty">Item properties like debug, depfile, include paths etc..</param>
        object GetValue(AVR32ToolChainItemProperty itemProperty);
    }

    /// <summary>
    /// Optimization Level
    /// </summary>
    public enum OptimizationLevel
    {
        /// <summary>
        /// Members take implicit values from 0 upward, so none is 0 and most is 3. Reordering or
        /// inserting members changes those numbers.
        /// </summary>
        none,
        optimize,
        more,
        most,
    }


    /// <summary>
    /// Constants file for Avr32ToolChainOptions constants.
    /// </summary>
    public static class ProjectToolchainOptionsConstants
    {
        /// <summary>
        /// Nested type, so code names it as ProjectToolchainOptionsConstants.PTCOType. Member order
        /// fixes the numeric values.
        /// </summary>
        public enum PTCOType
        {
            CCompiler,
            CppCompiler,
            Linker,
            Assembler,
            PreprocessingAssembler,
            Archiver,
        }
    }
}
