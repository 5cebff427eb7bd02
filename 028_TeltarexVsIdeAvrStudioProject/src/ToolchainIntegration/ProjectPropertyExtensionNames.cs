/*
 * String constants naming project property extensions, here FlashVault.
 */
namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
    public static class ProjectPropertyExtensionNames
    {
        public const string FlashVaultProjectProperty = "FlashVault";
    }
}
