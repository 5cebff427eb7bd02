/*
 * Identifies toolchain option templates by toolchain family, language and build map, plus Unknown.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    public enum TemplateId
    {
        AvrGcc,
        Avr32Gcc,
        AvrGccCpp,
        Avr32GccCpp,
        AvrGccBuildMap,
        Avr32GccBuildMap,
        Unknown,
    }
}
