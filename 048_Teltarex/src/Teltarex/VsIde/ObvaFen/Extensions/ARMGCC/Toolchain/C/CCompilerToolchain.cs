using System;
using ObvaFen.Library.Toolchain;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
using ObvaFen.Extension;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C
{
    /// <summary>
    /// Class for Handling C Tool Chain
    /// Implements <see cref="ICCompilerToolchain" />
    /// </summary>
    public class CCompilerToolchain : CompilerToolchainBase, ICCompilerToolchain
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CCompilerToolchain"/> class.
        /// </summary>
        public CCompilerToolchain():base()
        {
        }
        internal CCompilerToolchain(IPackagesLocator locator):base(locator)
        {
        }
        /// <summary>
        /// Gets information about the compiler.
        /// </summary>
        /// <value>The compiler.</value>
        public CCompilerToolInformation Compiler
        {

            get
            {
                // Each property access builds a new CPathsProvider, so the returned information
                // reflects the current package path.
                return new CPathsProvider(this).CCompilerToolInformation;
            }
        }
        /// <summary>
        /// Gets information about the linker.
        /// </summary>
        /// <value>The linker.</value>
        public LinkerToolInformation Linker
        {
            get
            {
                return new CPathsProvider(this).LinkerToolInformation;
            }
        }
        /// <summary>
        /// Gets information about the assembler.
        /// </summary>
        /// <value>The assembler.</value>
        public AssemblerToolInformation Assembler
        {
            get
            {

                return new CPathsProvider(this).AssemblerToolInformation;
            }
        }
        /// <summary>
        /// Gets information about the preprocessing assembler.
        /// </summary>
        /// <value>The preprocessing assembler.</value>
        public PreprocessingAssemblerToolInformation PreprocessingAssembler
        {
            get
            {
                return new CPathsProvider(this).PreprocessingAssemblerToolInformation;
            }
        }
        /// <summary>
        /// Gets information about the archiver.
        /// </summary>
        /// <value>The archiver.</value>
        public ArchiverToolInformation Archiver
        {
            get
            {
                return new CPathsProvider(this).ArchiverToolInformation;
            }
        }


        /// <summary>
        /// Gets the version of the compiler closure.
        /// </summary>
        /// <value>The version of the compiler closure.</value>
        public override Version Version
        {
            get
            {
                // The version is read from the gcc executable and goes through the shared version
                // cache.
                return GetVersion(GetToolFullPath("arm-none-eabi-gcc.exe"));
            }
        }

        /// <summary>
        /// Gets the info.
        /// </summary>
        /// <value>The info.</value>
        public override ToolchainInfo Info
        {
            get
            {
                // Each call builds a new info object and evaluates Version, which may run gcc when
                // the cache has no entry.
                ToolchainInfo renderInfo = new ToolchainInfo(
                    "com.Teltarex.ARMGCC.C",
                    Version,
                    Platforms.ARM,
                    Language.C,
                    "Teltarex ARM 32-Bit (C language)",
                    "GCC");
                return renderInfo;
            }
        }


        /// <summary>
        /// Gets the toolchain options control provider.
        /// </summary>
        /// <returns>The IToolchainOptionsControlProvider</returns>
        public override IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
        {
            return new ToolchainOptionsControlProvider()
            {

                TemplateProvider = new CToolchainOptionsXmlTemplateProvider(),
                HelpF1Keyword = "Teltarex.VsIde.AvrStudio.Project.ARMGCCToolchainSettingsEditorControl"
            };
        }

        public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
        {
            CToolchainOptionsXmlTemplateProvider xmlTemplateProvider = new CToolchainOptionsXmlTemplateProvider();

            // The settings are merged with the C template, this device's default include paths and
            // the package name; _package must not be null here.
            return ArmGccDeserializeToolchainSettingsHelper.GetAsToolchainSettings(toolchainSettings, deviceName, Info.Language, xmlTemplateProvider, this, GetDefaultIncludePaths(deviceName), _package.Name);
        }
    }
}
