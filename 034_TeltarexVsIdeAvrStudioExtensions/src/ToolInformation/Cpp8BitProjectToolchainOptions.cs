namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using global::ObvaFen.Extensibility.Toolchain;
    using Teltarex.VsIde.ObvaFen.Extensions.AVRGCC.ToolInformation;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;

    /// <summary>
    /// Implements <see cref="ProjectToolchainOptions"/> for the 8-bit GCC
    /// toolchain.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Cpp8BitProjectToolchainOptions : AvrProjectToolchainOptions
    {
        /// <summary>
        /// Teltarex Device name.
        /// </summary>
        private readonly string _deviceName;

        /// <summary>
        /// the name of the toolchain in use.
        /// </summary>
        private readonly IToolchain _toolchain;

        /// <summary>
        /// Build specific versioning information.
        /// </summary>
        private readonly ToolFullVersionInfo _toolVersionInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="Cpp8BitProjectToolchainOptions"/> class.
        /// </summary>
        /// <param name="replacements">Raw data found in the project with $(TheValueIsSoAndSo) substitutions.</param>
        /// <param name="deviceName">Teltarex device name.</param>
        /// <param name="toolchain">the name of the toolchain in use.</param>
        /// <param name="toolPath">The path of toolchain's uility.</param>
        public Cpp8BitProjectToolchainOptions(IDictionary<string, string> replacements, string deviceName, IToolchain toolchain, string toolPath)
            : this(
                replacements,
                deviceName,
                toolchain,
                ToolchainUtilityHelper.GetToolFullVersionInfo(toolPath))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cpp8BitProjectToolchainOptions"/> class
        /// for unit tests to pass in version information.
        /// </summary>
        /// <param name="replacements">Raw data found in the project with $(TheValueIsSoAndSo) substitutions.</param>
        /// <param name="deviceName">Teltarex device name.</param>
        /// <param name="toolchain">the name of the toolchain in use.</param>
        /// <param name="versionInfo">versioning information to use.</param>
        internal Cpp8BitProjectToolchainOptions(
            IDictionary<string, string> replacements,
            string deviceName,
            IToolchain toolchain,
            ToolFullVersionInfo versionInfo)
            : base(replacements)
        {
            // Stored once and reused by every AddOptions call. The object holds no other state
            // that changes how scripts are chosen.
            _deviceName = deviceName;
            _toolchain = toolchain;
            // The version info is fixed for the lifetime of this object. It decides whether -specs
            // scripts are used.
            _toolVersionInfo = versionInfo;
        }

        /// <summary>
        /// Gets <see cref="_toolVersionInfo"/> property.
        /// </summary>
        internal ToolFullVersionInfo Toolversioninfo
        {
            get
            {
                return _toolVersionInfo;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the version of the toolchain is post specs update which uses -specs script.
        /// </summary>
        public bool IsSpecsSupported
        {
            get
            {
                // The value comes from the version info given at construction, so it holds for the
                // life of this object.
                return _toolVersionInfo.IsSpecsSupported;
            }
        }

        #region Procedures

        /// <summary>
        /// Serializes the options instance as Xml so that it can be deserialized in other processes.
        /// </summary>
        /// <returns>Options serialized as Xml.</returns>
        public override string ToString()
        {
            // The same flags as the 8-bit C options, but with Language.CPP. The provider and the
            // serializer call below must use the same language.
            AvrGccToolchainOptionsXmlTemplateProvider provider = new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.CPP);
            // The 8-bit serializer is used here as well. Only the language argument separates this
            // XML from the C variant.
            return AvrGcc8SerializeToolchainSettingsHelper.GetToolchainSettingsAsXml(this, Language.CPP, provider);
        }

        /// <summary>
        /// Adds the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        public override void AddOptions(IDictionary<string, IList<string>> options)
        {
            // Add include paths
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(CCompiler.IncludePaths, options);
            // Unlike the C variant, the C++ compiler also gets include paths. Leaving it out would
            // let C++ sources miss paths that C sources see.
            CppCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(CppCompiler.IncludePaths, options);
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(PreprocessingAssembler.IncludePaths, options);
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(Assembler.IncludePaths, options);

            // Pass additional device scripts
            CCompiler.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(CCompiler.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);
            // The C++ compiler also needs the device script, or C++ units would be built without
            // the device options that C units get.
            CppCompiler.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(CppCompiler.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);
            PreprocessingAssembler.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(PreprocessingAssembler.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);
            Linker.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(Linker.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);

            // Add library search paths
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.AddLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Add libraries
            Linker.Libraries = AvrProjectToolchainOptionsHelper.AddLibraries(Linker.Libraries, options);
            // The assembler's device script is added last, as in the C variant. Each property is
            // computed from its own current value.
            Assembler.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(Assembler.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);
        }

        /// <summary>
        /// Removes the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        public override void RemoveOptions(IDictionary<string, IList<string>> options)
        {
            // Remove include paths
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(CCompiler.IncludePaths, options);
            // The C++ compiler is cleaned in step with AddOptions, so its include paths do not
            // outlive a removal.
            CppCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(CppCompiler.IncludePaths, options);
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(PreprocessingAssembler.IncludePaths, options);
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(Assembler.IncludePaths, options);

            // Remove build options
            CCompiler.OtherProperties = AvrProjectToolchainOptionsHelper.RemoveDeviceScript(CCompiler.OtherProperties, options);
            // C++ compiler device scripts are removed, matching the addition in AddOptions.
            CppCompiler.OtherProperties = AvrProjectToolchainOptionsHelper.RemoveDeviceScript(CppCompiler.OtherProperties, options);
            PreprocessingAssembler.OtherProperties = AvrProjectToolchainOptionsHelper.RemoveDeviceScript(PreprocessingAssembler.OtherProperties, options);

            // Remove device scripts
            Linker.OtherProperties = AvrProjectToolchainOptionsHelper.RemoveDeviceScript(Linker.OtherProperties, options);

            // Remove library search paths
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.RemoveLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Remove libraries
            Linker.Libraries = AvrProjectToolchainOptionsHelper.RemoveLibraries(Linker.Libraries, options);
            // The assembler script is removed last, matching its place in AddOptions.
            Assembler.OtherProperties = AvrProjectToolchainOptionsHelper.RemoveDeviceScript(Assembler.OtherProperties, options);
        }

        #endregion
    }
}
