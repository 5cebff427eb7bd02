/*
 * Holds the fixed string identifiers for the assembler project type, its toolchain bitness and its
 * toolchain name.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public static class AssemblerConstants
    {
        public const string ProjectType = "AvrAssembler";
        public const string ToolchainBitness = "AssemblerEightBit";
        public const string ToolchainName = "com.Teltarex.AVRAssembler";
    }
}
