namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    /// <summary>
    /// Project property names shared by the project types.
    /// </summary>
    public static class CommonProjectFileConstants
    {
        public const string AssemblyName = "AssemblyName";
        public const string RootNamespace = "RootNamespace";
        public const string OutputType = "OutputType";
    }
}
