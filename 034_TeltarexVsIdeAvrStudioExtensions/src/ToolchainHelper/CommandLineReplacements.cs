/*
 * Two $(...)-style replacement tokens, for additional sections and for setting their addresses.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    public static class CommandLineReplacements
    {
        public const string AdditionalSections = "$(additional_sections)";
        public const string SetAdditionalSections = "$(set_additional_sections_address)";
    }
}
