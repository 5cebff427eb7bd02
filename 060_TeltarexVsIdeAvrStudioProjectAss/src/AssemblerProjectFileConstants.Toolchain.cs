namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public static partial class AssemblerProjectFileConstants
    {
        /// <summary>
        /// Project property names of the project's toolchain and language.
        /// </summary>
        public const string ToolchainName = "ToolchainName";
        public const string Language = "Language";
        public const string ToolchainFlavour = "ToolchainFlavour";
    }
}
