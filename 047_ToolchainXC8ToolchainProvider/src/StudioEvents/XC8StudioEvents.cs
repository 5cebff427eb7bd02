namespace Toolchain.XC8ToolchainProvider.StudioEvents
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using ObvaFen.Extensibility.Toolchain;
    using ObvaFen.Services;
    using global::Toolchain.XC8ToolchainProvider.CLanguage;
    using global::Toolchain.XC8ToolchainProvider.ToolchainLogic;
    using global::Toolchain.XC8ToolchainProvider.XC8Common;

    /// <summary>
    /// Handles events published by studio
    /// </summary>
    class XC8StudioEvents
    {
        #region ATStudioEvents

        /// <summary>
        /// Classes to handle Studio environment events
        /// </summary>
        [Export(typeof(ATProjectListener))]
        public class ATProjectListnerImpl : ATProjectListener
        {
            /// <summary>
            /// Overridden method of ATProjectListner base class which handles the project creation event at studio.
            /// </summary>
            /// <param name="args">Project Creation parameters</param>
            public override void OnProjectCreated(ProjectCreatedEventArgs args)
            {
                // MEF creates this listener, but the handling goes through the shared singleton,
                // so any number of listener instances act on one set of state.
                XC8StudioEvents.Instance.XC8StudioEventsService_OnProjectCreated(args);
            }
        }

        #endregion ATStudioEvents

        #region Fields

        /// <summary>
        /// A private copy taken once at construction; changes to
        /// ToolchainNames.SupportedToolchainNames after the first Instance access are not seen
        /// here.
        /// </summary>
        private readonly List<string> _supportedToolchainNames = new List<string>(ToolchainNames.SupportedToolchainNames);

        #endregion Fields

        #region Properties

        private static readonly object LockObject = new object();

        private static XC8StudioEvents _instance;

        public static XC8StudioEvents Instance
        {
            get
            {
                // The lock makes sure concurrent first callers get the same instance, because the
                // check and the assignment happen as one step.
                lock (LockObject)
                {
                    _instance = _instance ?? new XC8StudioEvents();
                    return _instance;
                }
            }
        }

        #endregion Properties

        #region Constructors

        private XC8StudioEvents()
        {
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Handler for ProjectCreated event in studio service
        /// </summary>
        /// <param name="args">Project Creation parameters</param>
        internal void XC8StudioEventsService_OnProjectCreated(ProjectCreatedEventArgs args)
        {
            IProjectHandle projectHandle = args.ProjectHandle;
            // Projects with no handle, no toolchain name or an unsupported toolchain are left
            // untouched, so only supported toolchains get these defaults.
            if (projectHandle != null && projectHandle.ToolchainName != null &&
                _supportedToolchainNames.Contains(projectHandle.ToolchainName))
            {
                AddDefaultToolchainFlags(projectHandle);
            }
        }

        /// <summary>
        /// Configures default Toolchain properties
        /// </summary>
        /// <param name="projectHandle">Project Handle</param>
        private void AddDefaultToolchainFlags(IProjectHandle projectHandle)
        {
            // Callers have already checked for null; this guard only matters if the method is
            // reached another way.
            if (projectHandle != null)
            {
                // Release and Debug are read and written separately by configuration name, so the
                // order of these two calls does not affect the result.
                setReleaseDefaultToolOptions(projectHandle);

                setDebugDefaultToolOptions(projectHandle);
            }
            else
            {
                throw new System.NullReferenceException("Project Handle is null");
            }
        }

        /// <summary>
        /// Configures default Toolchain properties for Release Configuration
        /// </summary>
        /// <param name="projectHandle">Project Handle</param>
        private void setReleaseDefaultToolOptions(IProjectHandle projectHandle)
        {
            // The existing settings are parsed first, so options not assigned below keep their
            // current values rather than being reset.
            string projectoptionsString = projectHandle.GetProperty("ToolchainSettings", "Release");
            var compiler = new XC8CompilerToolchain(GetToolchainPackage(projectHandle));
            // Properties keyed by string are not checked here; a misspelt key adds a new entry
            // instead of setting the intended option.
            var projectOptions = compiler.CreateProjectToolchainOptions(projectoptionsString, projectHandle.DeviceName);

            /* change char type unsigned */
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.general.ChangeDefaultCharTypeUnsigned"] =
                new List<string>() { "True" };

            /* change default bitField signed */
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.general.ChangeDefaultBitFieldUnsigned"] =
            new List<string>() { "True" };

            /* enable optimization*/
            projectOptions.CCompiler.OptimizationLevel = "Optimize for size (-Os)";

            /* enable pack structure members */
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.optimization.PackStructureMembers"] =
            new List<string>() { "True" };

            /* allocate bytes for enums */
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.optimization.AllocateBytesNeededForEnum"] =
            new List<string>() { "True" };

            /* Enable No debug symbols */
            projectOptions.CCompiler.DebugLevel = "None";

            /* Enable all warnings */
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.warnings.AllWarnings"] =
            new List<string>() { "True" };

            /* Linking math library */
            projectOptions.Linker.Libraries = new List<string>() { "libm" };

            // Add appends without checking, so running this again on the same project gives a
            // second NDEBUG entry.
            projectOptions.CCompiler.SymbolDefines.Add("NDEBUG");
            // This goes into CommonOptions rather than CCompiler, and only Release sets it; Debug
            // leaves the value it parsed.
            projectOptions.CommonOptions["com.norvador.xc8.common.optimization.RelaxBranches"] = new List<string>() { "True" };

            // The change only takes effect here, when the serialised options are written back to
            // the Release configuration.
            projectHandle.SetProperty("ToolchainSettings", projectOptions.ToString(), "Release");
        }

        /// <summary>
        /// Configures default toolchain properties for Debug Configuration
        /// </summary>
        /// <param name="projectHandle">Project Handle</param>
        private void setDebugDefaultToolOptions(IProjectHandle projectHandle)
        {
            string projectoptionsString = projectHandle.GetProperty("ToolchainSettings", "Debug");
            var compiler = new XC8CompilerToolchain(GetToolchainPackage(projectHandle));
            var projectOptions = compiler.CreateProjectToolchainOptions(projectoptionsString, projectHandle.DeviceName);

            /* properties that were enabled in release mode */
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.general.ChangeDefaultCharTypeUnsigned"] =
                new List<string>() { "True" };

            // These must match the Release values so that type sizes and layouts agree between the
            // two configurations.
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.general.ChangeDefaultBitFieldUnsigned"] =
            new List<string>() { "True" };

            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.optimization.PackStructureMembers"] =
            new List<string>() { "True" };

            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.optimization.AllocateBytesNeededForEnum"] =
            new List<string>() { "True" };

            // These display strings must match the option text the toolchain expects, or the value
            // will not map to a compiler flag.
            projectOptions.CCompiler.OptimizationLevel = "Optimize debugging experience (-Og)";
            projectOptions.CCompiler.DebugLevel = "Default (-g2)";
            projectOptions.CCompiler.OtherProperties["com.norvador.xc8.compiler.warnings.AllWarnings"] =
            new List<string>() { "True" };

            // Assigning a new list replaces any libraries already configured instead of adding
            // libm to them.
            projectOptions.Linker.Libraries = new List<string>() { "libm" };

            /* added debug define as specified by the studio for debug mode*/
            projectOptions.CCompiler.SymbolDefines.Add("DEBUG");
            // Only Debug sets the assembler debug level; Release keeps the value it parsed.
            projectOptions.Assembler.DebugLevel = "Default (-Wa,-g)";

            // Written back under "Debug", so the Release settings saved earlier are left as they
            // are.
            projectHandle.SetProperty("ToolchainSettings", projectOptions.ToString(), "Debug");
        }

        ToolchainPackage GetToolchainPackage(IProjectHandle projectHandle)
        {
            ToolchainPackage package = null;

            // The package is the one the project's flavour names, which may differ from the
            // manager's default.
            var digitalFlavor = projectHandle.GetProperty("ToolchainFlavour");

            var toolchainService = ATServiceProvider.ToolchainService;

            if (toolchainService != null)
            {
                var toolchainPackagesManager = toolchainService.GetPackagesManager(projectHandle.ToolchainName);
                if (toolchainPackagesManager != null)
                {
                    package = toolchainPackagesManager.Find(digitalFlavor);
                }
            }

            // This can be null when the toolchain service or the packages manager is missing, or
            // no package has the flavour's name, and the null is passed on to XC8CompilerToolchain.
            return package;
        }
        #endregion Methods
    }
}
