namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using global::ObvaFen.Extensibility.Toolchain;
    using Teltarex.VsIde.ObvaFen.Extensions.AVRGCC.ToolInformation;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;

    /// <summary>
    /// Implements <see cref="ProjectToolchainOptions"/> for the 32-bit GCC toolchain.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class C32BitProjectToolchainOptions : AvrProjectToolchainOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C32BitProjectToolchainOptions"/> class.
        /// </summary>
        /// <param name="replacements">Raw data found in the project with $(TheValueIsSoAndSo) substitutions.</param>
        public C32BitProjectToolchainOptions(IDictionary<string, string> replacements)
            : base(replacements)
        {
        }

        #region Procedures

        /// <summary>
        /// Serializes the options instance as Xml so that it can be deserialized in other processes.
        /// </summary>
        /// <returns>Options serialized as Xml.</returns>
        public override string ToString()
        {
            // The flags are (true, false), the reverse of the 8-bit providers. The 32-bit
            // serializer below expects a provider built this way.
            AvrGccToolchainOptionsXmlTemplateProvider provider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.C);
            // The 32-bit serializer is used. The 8-bit helper would not match this provider's
            // template.
            return AvrGcc32SerializeToolchainSettingsHelper.GetToolchainSettingsAsXml(this, Language.C, provider);
        }

        /// <summary>
        /// Adds the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        public override void AddOptions(IDictionary<string, IList<string>> options)
        {
            // Add include paths
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(CCompiler.IncludePaths, options);
            // No device scripts are added for 32-bit. This class holds no device name, toolchain
            // or version info to build them from.
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(PreprocessingAssembler.IncludePaths, options);
            // Only include paths, library search paths and libraries change here. OtherProperties
            // is never touched.
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(Assembler.IncludePaths, options);

            // Add library search paths
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.AddLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Add libraries
            Linker.Libraries = AvrProjectToolchainOptionsHelper.AddLibraries(Linker.Libraries, options);
        }

        /// <summary>
        /// Removes the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        public override void RemoveOptions(IDictionary<string, IList<string>> options)
        {
            // Remove include paths
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(CCompiler.IncludePaths, options);
            // Removal mirrors AddOptions: the same three include-path tools, and no device-script
            // step.
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(PreprocessingAssembler.IncludePaths, options);
            // Other properties are left alone on removal too, since AddOptions never changes them.
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(Assembler.IncludePaths, options);

            // Remove library search paths
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.RemoveLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Remove libraries
            Linker.Libraries = AvrProjectToolchainOptionsHelper.RemoveLibraries(Linker.Libraries, options);
        }

        #endregion
    }
}
