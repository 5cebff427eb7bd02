/*
 * Defines the string key for the assembler project file's entry-file setting and two assembler
 * toolchain property names, one of them the general include-file option.
 */
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public static partial class AssemblerProjectFileConstants
    {
        public const string EntryFile = "EntryFile";
    }

    public static class AvrAssemblerToolchainProjectPropertyNames
    {
        public const string Assembler = "avrasm.assembler";
        public const string IncludeFile = "avrasm.assembler.general.IncludeFile";
    }

}
