using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter
{
    /// <summary>
    /// Holds the toolchain options xml template provider for the AVR8 toolchain conversion.
    /// </summary>
    internal class AVR8ToolchainProvider
    {
        /// <summary>
        /// Shared across all instances; Set replaces it for every caller.
        /// </summary>
        private static IToolchainOptionsXmlTemplateProvider toolchainTemplateProvider = null;

        internal static void Set(IToolchainOptionsXmlTemplateProvider toolchainTemplateProviderStub)
        {
            toolchainTemplateProvider = toolchainTemplateProviderStub;
        }

        internal static IToolchainOptionsXmlTemplateProvider GetToolchainTemplate(string name)
        {
            // Returns null for every name; the stored provider is not consulted.
            return null;
        }
    }
}
