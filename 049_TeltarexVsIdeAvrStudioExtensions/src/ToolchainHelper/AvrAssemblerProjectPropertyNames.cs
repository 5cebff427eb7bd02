/*
 * Defines assembler property keys as compile-time strings, each the avrasm.assembler prefix plus a
 * general-section suffix; IncludeFile, for example, is avrasm.assembler.general.IncludeFile, and
 * the settings helper keeps only keys with that prefix.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper
{
    public class AvrAssemblerProjectPropertyNames
    {
        public const string Assembler = "avrasm.assembler";
        public const string AssemblerIncludePaths = Assembler + ".general.AdditionalIncludeDirectories";
        public const string OutputFormat = Assembler + ".general.HexOutputFormat";
        public const string WrapRelativeJump = Assembler + ".general.WrapRelativeJumps";
        public const string UnsupportedInstructions = Assembler + ".general.UnsupportedInstructions";
        public const string OtherOptimizationFlags = Assembler + ".general.OtherFlags";
        public const string IncludeFile = Assembler + ".general.IncludeFile";
    }
}
