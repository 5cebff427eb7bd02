namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// The configuration property that holds the toolchain's settings.
    /// </summary>
    public static class ToolchainDataConstants
    {
        public const string ToolchainSettings = "ToolchainSettings";
    }
}
