using ObvaFen.Extensibility.Toolchain;
using ConvertAVRtoXC8Wizard.Logger;
using System.Collections.Generic;
using System.Linq;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;

namespace ConvertAVRtoXC8Wizard.Converters
{
    /// <summary>
    /// Converts each configuration's toolchain options from the AVR GCC project into the matching
    /// XC8 configuration of the same project, then saves the project.
    /// </summary>
    public class ProjectToolchainOptionsConverter : XC8Converter
    {
        ProjectPropertiesMapper _propertiesMapper;

        #region constructors

        //Initializes a new instance of the ProjectToolchainOptionsConverter class.

        public ProjectToolchainOptionsConverter(IGCCProject gccProject, ObvaFen.Services.IProjectHandle projectHandle, Teltarex.VsIde.AvrStudio.Project.Management.AvrProjectNode projectNode, IImportSummaryLogger eventSource = null)
            : base(gccProject, projectHandle, projectNode, eventSource)
        {

        }
        #endregion

        #region methods

        /// <summary>
        /// Base converter method override for converting Avr project toolchain options to XC8 project toolchain options.
        /// </summary>
        public override void Convert()
        {
            // The mapper must be assigned to the field before the options are set, because the
            // option helpers read _propertiesMapper directly rather than taking it as a parameter.
            _propertiesMapper = this.PopulateAVRtoXC8ToolchainOptionsMap();
            SetToolchainOptions(_propertiesMapper);

            // The save happens once, after every configuration has been written. An exception
            // during mapping leaves the project unsaved.
            ProjectNode.SaveProject();

            // Writing log message
            writeLog(new LogEntry(LogSeverity.Success, "Completed project toolchain options mapping"));
        }

        /// <summary>
        /// Read the configs and call the base method to convert avr toolchain options to xc8 toolchain options
        /// </summary>
        /// <param name="propertiesMapper"> Avr toolchain options/xc8 equivalent toolchain options mapper</param>
        private void SetToolchainOptions(ProjectPropertiesMapper propertiesMapper)
        {

            // With no configurations, nothing is mapped, but Convert still saves the project and
            // logs success.
            if (GccObject.Configurations != null)
            {
                foreach (var config in GccObject.Configurations)
                {
                    // The XC8 configuration name comes from the helper, so it may differ from the
                    // AVR configuration name. Both the read and the write below use the converted
                    // name.
                    var configName = ConfigHelper.GetConvertedConfigName(config.ConfigName);
                    // Writing log message
                    writeLog(new LogEntry(LogSeverity.Info, string.Format("Start: project toolchain options mapping for configuration {0}", configName)));

                    // This reads the current XC8 settings so that options not touched by the
                    // mapping keep their existing values.
                    var xc8ProjectToolchainOptions = ProjectHandle.GetProperty("ToolchainSettings", configName);
                    // Data of the toolchain options settings
                    var projectToolchainOptions = new XC8ToolchainOptions.C.ToolchainOptions.XC8ProjectToolchainOptionsFactory(ProjectHandle, xc8ProjectToolchainOptions).Create();
                    // Set common options
                    this.SetCommonOptions(config.ToolchainOptions.CommonOptions, projectToolchainOptions.CommonOptions);
                    // Set C compiler options
                    this.SetCompilerOptions(config.ToolchainOptions.CCompiler, projectToolchainOptions.CCompiler);
                    // Set linker options
                    this.SetLinkerOptions(config.ToolchainOptions.Linker, projectToolchainOptions.Linker);
                    // Set assembler options
                    this.SetAssemblerOptions(config.ToolchainOptions.Assembler, projectToolchainOptions.Assembler);
                    // Set archiver options
                    this.SetArchiverOptions(config.ToolchainOptions.Archiver, projectToolchainOptions.Archiver);
                    // The serialized options replace the whole ToolchainSettings property for this
                    // configuration.
                    ProjectHandle.SetProperty("ToolchainSettings", projectToolchainOptions.ToString(), configName);
                }
            }
        }

        /// <summary>
        /// Helper to assign common properties from avr configuration to xc8 configuration
        /// </summary>
        /// <param name="avrOptions"> defined names and settings of avr toolchain project. </param>
        /// <param name="xc8Options"> defined names and settings of xc8 toolchain project.</param>
        private void SetCommonOptions(IDictionary<string, List<string>> avrOptions, IDictionary<string, List<string>> xc8Options)
        {
            // Options that are not recognized are only logged as skipped. Common options never
            // fall back to the other-flags table, unlike assignOtherProperties.
            foreach (var avrProperty in avrOptions)
            {
                ProjectProperty xc8Proeprty = new ProjectProperty();

                // The out parameter overwrites the object created just above.
                if (_propertiesMapper.canAddDirectly(avrProperty.Key, avrProperty.Value, out xc8Proeprty))
                {
                    // Both branches log the same message. Overwriting an existing key avoids the
                    // duplicate-key exception that Add would throw.
                    if (xc8Options.ContainsKey(xc8Proeprty.xc8PropertyName))
                    {
                        writeLog(new LogEntry(LogSeverity.Info, string.Format("Added option: {0}", avrProperty.Key)));

                        xc8Options[xc8Proeprty.xc8PropertyName] = xc8Proeprty.avrCompatibleValue;
                    }
                    else
                    {
                        writeLog(new LogEntry(LogSeverity.Info, string.Format("Added option: {0}", avrProperty.Key)));
                        xc8Options.Add(xc8Proeprty.xc8PropertyName, xc8Proeprty.avrCompatibleValue);
                    }
                }
                else
                {
                    writeLog(new LogEntry(LogSeverity.Warning, string.Format("skipping option: {0}", avrProperty.Key)));
                }
            }
        }

        /// <summary>
        /// Helper to assign compiler properties from avr configuration to xc8 configuration
        /// </summary>
        /// <param name="avrOptions">Data of the compiler options settings of the AVR toolchain.</param>
        /// <param name="xc8Options">Data of the compiler options settings of the XC8 toolchain.</param>
        private void SetCompilerOptions(CCompilerOptions avrOptions, CCompilerOptions xc8Options)
        {
            // avr compiler option: 1
            xc8Options.IncludePaths = avrOptions.IncludePaths;

            // avr compiler option: 2
            xc8Options.SymbolUndefines = avrOptions.SymbolUndefines;

            // avr compiler option: 3
            xc8Options.SymbolDefines = avrOptions.SymbolDefines;

            // avr compiler option: 4
            xc8Options.DebugLevel = avrOptions.DebugLevel;

            // avr compiler option: 5
            xc8Options.OptimizationLevel = avrOptions.OptimizationLevel;

            // avr compiler option: 6
            xc8Options.Verbose = avrOptions.Verbose;

            // avr compiler option: 7
            xc8Options.WarningsAsErrors = avrOptions.WarningsAsErrors;

            // avr toolchain option: 22
            xc8Options.MiscellaneousSettings = avrOptions.MiscellaneousSettings;

            // avr compiler option: 8 -- avr preproc options     -- not available in xc8 option, added under otherflag.
            // avr compiler option: 9 -- avr warning options     -- not available in xc8 option, added under otherflag. 
            // avr compiler option: 10 -- avr miscellaneous opt  -- not available in xc8 option, added under otherflag.

            this.assignOtherProperties(avrOptions, xc8Options);

        }

        /// <summary>
        /// Helper to assign linker properties from avr configuration to xc8 configuration
        /// </summary>
        /// <param name="avrOptions">Data of the linker options settings of the AVR toolchain</param>
        /// <param name="xc8Options">Data of the linker options settings of the XC8 toolchain.</param>
        private void SetLinkerOptions(LinkerOptions avrOptions, LinkerOptions xc8Options)
        {
            // avr linker option: 16
            xc8Options.Libraries = avrOptions.Libraries;

            // avr linker option: 17
            xc8Options.LibrarySearchPaths = avrOptions.LibrarySearchPaths;

            // avr linker main option: 22
            xc8Options.MiscellaneousSettings = avrOptions.MiscellaneousSettings;

            // avr linker option: 11/12 -- avr linker general options	-- not available in xc8 option, added under otherflag 
            // avr linker option: 19    -- linker optimization options	-- not available in xc8 option, added under otherflag 
            // avr linker option: 21.1  -- avr linker main options      -- not equivalent in xc8 option, added under otherflag

            this.assignOtherProperties(avrOptions, xc8Options);
        }

        /// <summary>
        /// Helper to assign general properties from AVR configuration to XC8 configuration
        /// </summary>
        /// <param name="avrOptions">Data of the inline assembler options settings of the AVR toolchain.</param>
        /// <param name="xc8Options">Data of the inline assembler options settings of the XC8 toolchain.</param>
        private void SetAssemblerOptions(InlineAssemblerOptions avrOptions, InlineAssemblerOptions xc8Options)
        {
            // avr compiler option: 26
            xc8Options.DebugLevel = avrOptions.DebugLevel;

            // avr compiler option: 27
            xc8Options.IncludePaths = avrOptions.IncludePaths;

            // avr compiler option: 28
            // avr toolchain option: 22
            xc8Options.MiscellaneousSettings = xc8Options.MiscellaneousSettings + " " + avrOptions.MiscellaneousSettings;
        }

        /// <summary>
        /// Helper to assign general properties from AVR configuration to XC8 configuration
        /// </summary>
        /// <param name="avrOptions">Data of the archiver options settings of the AVR toolchain.</param>
        /// <param name="xc8Options">Data of the archiver options settings of the XC8 toolchain.</param>
        private void SetArchiverOptions(ArchiverOptions avrOptions, ArchiverOptions xc8Options)
        {

            // avr toolchain option: 22
            xc8Options.MiscellaneousSettings = avrOptions.MiscellaneousSettings;
        }

        /// <summary>
        /// Set avr project property to xc8 properties, or add parameters in other flags
        /// </summary>
        /// <param name="avrOptions"> Avr project options</param>
        /// <param name="xc8Options">  xc8 project properties</param>
        private void assignOtherProperties(OptionsBase avrOptions, OptionsBase xc8Options)
        {
            // Each property is first tried as a direct XC8 match, then as a fallback command-line
            // flag, and is otherwise skipped with a warning.
            foreach (var avrProperty in avrOptions.OtherProperties)
            {
                ProjectProperty xc8Property = new ProjectProperty();
                string missedAvrCompatibleXC8option = string.Empty;

                // If the value is not a List<string>, the "as" cast yields null, and a direct
                // match then stores null as the XC8 value.
                if (_propertiesMapper.canAddDirectly(avrProperty.Key, avrProperty.Value as List<string>, out xc8Property))
                {
                    if (xc8Options.OtherProperties.ContainsKey(xc8Property.xc8PropertyName))
                    {
                        writeLog(new LogEntry(LogSeverity.Info, string.Format("Added option: {0}", avrProperty.Key)));
                        xc8Options.OtherProperties[xc8Property.xc8PropertyName] = xc8Property.avrCompatibleValue;
                    }
                    else
                    {
                        writeLog(new LogEntry(LogSeverity.Info, string.Format("Added option: {0}", avrProperty.Key)));
                        xc8Options.OtherProperties.Add(xc8Property.xc8PropertyName, xc8Property.avrCompatibleValue);
                    }
                }
                else if (ProjectPropertiesMapper.missedCompatibleOptions.TryGetValue(avrProperty.Key, out missedAvrCompatibleXC8option))
                {
                    writeLog(new LogEntry(LogSeverity.Info, string.Format("Added option : {0} to other flags", avrProperty.Key)));
                    // this option will be avr complaint, since some avr options are not supported in xc8, 
                    // A flag ending in "=" takes each of the option's values after it, as the AVR
                    // toolchain passes them: "-Wl,-section-start=" and ".boot=0x1000" give
                    // "-Wl,-section-start=.boot=0x1000".
                    xc8Options.MiscellaneousSettings = xc8Options.MiscellaneousSettings + " " + (missedAvrCompatibleXC8option.EndsWith("=") ? string.Join(" ", avrProperty.Value.Select(value => missedAvrCompatibleXC8option + value)) : missedAvrCompatibleXC8option);
                }
                else
                {
                    writeLog(new LogEntry(LogSeverity.Warning, string.Format("skipping option: {0}", avrProperty.Key)));
                }
            }
        }

        /// <summary>
        /// populate the XC8-AVR options map with supported options
        /// </summary>
        /// <returns>populated mapper object</returns>
        private ProjectPropertiesMapper PopulateAVRtoXC8ToolchainOptionsMap()
        {
            // Each call returns a fresh mapper, while the flag table stays static and shared.
            return new ProjectPropertiesMapper();
        }

        #endregion
    }
}
