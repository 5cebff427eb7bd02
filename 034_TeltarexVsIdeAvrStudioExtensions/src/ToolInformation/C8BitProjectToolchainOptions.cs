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
    public class C8BitProjectToolchainOptions : AvrProjectToolchainOptions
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
        /// Initializes a new instance of the <see cref="C8BitProjectToolchainOptions"/> class.
        /// </summary>
        /// <param name="replacements">Raw data found in the project with $(TheValueIsSoAndSo) substitutions.</param>
        /// <param name="deviceName">Teltarex device name.</param>
        /// <param name="toolchain">the name of the toolchain in use.</param>
        /// <param name="toolPath">The path of toolchain's uility.</param>
        public C8BitProjectToolchainOptions(IDictionary<string, string> replacements, string deviceName, IToolchain toolchain, string toolPath)
            : this(
                replacements,
                deviceName,
                toolchain,
                ToolchainUtilityHelper.GetToolFullVersionInfo(toolPath))
        {
        }

        /// <summary>
        /// Internal use for unit tests to pass in version info.
        /// </summary>
        /// <param name="replacements">Raw data found in .cproj with $(TheValueIsSoAndSo) substitutions.</param>
        /// <param name="deviceName">Teltarex device name.</param>
        /// <param name="toolchain">the name of the toolchain in use.</param>
        /// <param name="versionInfo">versioning information to use.</param>
        internal C8BitProjectToolchainOptions(
            IDictionary<string, string> replacements,
            string deviceName,
            IToolchain toolchain,
            ToolFullVersionInfo versionInfo)
            : base(replacements)
        {
            // These three fields are readonly and set only here. Every AddOptions call reuses the
            // same device, toolchain and version data.
            _deviceName = deviceName;
            _toolchain = toolchain;
            // The version info is fixed at construction. Whether -specs scripts are used never
            // changes for this instance.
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
        ///  Serializes the options instance as Xml so that it can be deserialized in other processes.
        /// </summary>
        /// <returns>Options serialized as Xml.</returns>
        public override string ToString()
        {
            // The first two flags are the reverse of the 32-bit C options (true, false), and the
            // language is C. The flag order must match the provider's constructor.
            AvrGccToolchainOptionsXmlTemplateProvider provider = new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C);
            // The 8-bit serializer is paired with a provider built for C. Both must name the same
            // language, or the XML template and the settings will not match.
            return AvrGcc8SerializeToolchainSettingsHelper.GetToolchainSettingsAsXml(this, Language.C, provider);
        }

        /// <summary>
        /// Adds the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        public override void AddOptions(IDictionary<string, IList<string>> options)
        {
            // Add include paths
            CCompiler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(CCompiler.IncludePaths, options);
            // The same options dictionary is applied to each tool in turn. Each assignment
            // replaces the tool's list with the helper's result.
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(PreprocessingAssembler.IncludePaths, options);
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.AddIncludePaths(Assembler.IncludePaths, options);

            // Pass additional device scripts
            CCompiler.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(CCompiler.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);
            PreprocessingAssembler.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(PreprocessingAssembler.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);
            // The linker gets device scripts but no include paths. The assembler's device script
            // is added last, after the libraries.
            Linker.OtherProperties = AvrProjectToolchainOptionsHelper.AddDeviceScript(Linker.OtherProperties, options, _toolchain, _deviceName, _toolVersionInfo);

            // Add library search paths
            Linker.LibrarySearchPaths = AvrProjectToolchainOptionsHelper.AddLibrarySearchPaths(Linker.LibrarySearchPaths, options);

            // Add libraries
            Linker.Libraries = AvrProjectToolchainOptionsHelper.AddLibraries(Linker.Libraries, options);
            // The assembler's device script is added here, after the linker steps, not with the
            // other tools. Its position is not tied to the other steps, since each property is
            // computed on its own.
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
            // The removal covers the same tools as AddOptions, so that an add followed by a remove
            // affects the same properties.
            PreprocessingAssembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(PreprocessingAssembler.IncludePaths, options);
            Assembler.IncludePaths = AvrProjectToolchainOptionsHelper.RemoveIncludePaths(Assembler.IncludePaths, options);

            // Remove build options
            CCompiler.OtherProperties = AvrProjectToolchainOptionsHelper.RemoveDeviceScript(CCompiler.OtherProperties, options);
            // The device script is removed by matching against options only. Device, toolchain and
            // version are not needed here, unlike when adding.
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
