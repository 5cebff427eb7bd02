/*
 * Declares a delegate shape for building toolchain defaults per configuration and language, plus
 * the kinds of build artifact.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
	using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
    using ProjectImporter;

    /// <summary>
    /// Callers that omit the language pass "C".
    /// </summary>
    public delegate AVR32StudioToolChainProperties ToolChainDefaultsDelegate(string configName, string language = "C");

    public enum ArtifactType
    {
        Executable,
        StaticLibrary,
        SharedLibrary,
        // Added for unknown artifactextension.
        None
    }
}
