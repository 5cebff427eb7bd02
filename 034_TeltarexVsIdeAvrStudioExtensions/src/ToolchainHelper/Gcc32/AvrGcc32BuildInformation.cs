/*
 * Supplies the post-build and post-clean steps for AVR32 GCC projects, plus the build log parser.
 * GetCustomBuildOptions parses the toolchain settings XML and reads four output-file switches:
 * hex, lss, eep and srec. GetCustomBuildActivities turns each enabled switch into an objcopy or
 * objdump command under the tool base path given at construction. It then always adds a clean step
 * and a size step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Build;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32
{
    internal class AvrGcc32BuildInformation : IBuildInformation
    {
        /// <summary>
        /// Directory that holds the 32-bit objdump, objcopy and size executables; it is combined
        /// with their resource file names.
        /// </summary>
        private readonly string _toolBasePath;

        public AvrGcc32BuildInformation(string ToolBasePath) {
            _toolBasePath = ToolBasePath;
        }

        private Dictionary<string, bool> GetCustomBuildOptions(string toolchainSettings) {
            Dictionary<string, bool> customBuildOptions = new Dictionary<string, bool>();
            // The settings XML is always read through a C template with the fixed flags true and
            // false, whatever the project's language.
            IToolchainOptionsXmlTemplateProvider templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.C);
            var toolchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, templateProvider, new Dictionary<string, string>());
            bool extendedCommandline;
            // First() throws if the property has no values. bool.TryParse ignores case, and on
            // text it cannot parse it sets the variable to false, so each key gets its own result
            // with nothing carried over; "TRUE" gives true and "1" gives false.
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcc.common.outputfiles.hex").First(), out extendedCommandline);
            customBuildOptions.Add("avr32gcc.common.outputfiles.hex", extendedCommandline);
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcc.common.outputfiles.lss").First(), out extendedCommandline);
            customBuildOptions.Add("avr32gcc.common.outputfiles.lss", extendedCommandline);
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcc.common.outputfiles.eep").First(), out extendedCommandline);
            customBuildOptions.Add("avr32gcc.common.outputfiles.eep", extendedCommandline);
            bool.TryParse(toolchainProperties.GetToolchainPropertyValue("avr32gcc.common.outputfiles.srec").First(), out extendedCommandline);
            customBuildOptions.Add("avr32gcc.common.outputfiles.srec", extendedCommandline);
            return customBuildOptions;

        }
        /// <summary>
        /// Gets a list buildactivities. 
        /// </summary>
        /// <param name="toolchainSettings">toolchain settings xml</param>
        /// <param name="deviceName">device selected for current project</param>
        /// <returns>BuildActivities</returns>
        public IEnumerable<BuildActivity> GetCustomBuildActivities(string toolchainSettings, string deviceName) {
            // All four keys are always added by GetCustomBuildOptions, so the dictionary lookups
            // below cannot miss.
            var postBuildSettingReader = GetCustomBuildOptions(toolchainSettings);

            var toolBasePath = _toolBasePath;

            List<BuildActivity> buildActivities = new List<BuildActivity>();
            // The combined path is wrapped in double quotes so that a tool base path containing
            // spaces stays one argument.
            var objectdumpExecutablePath = "\"" + Path.Combine(toolBasePath, Resources.ObjectDump32bitExecutable) + "\"";
            var objectcopyExecutablePath = "\"" + Path.Combine(toolBasePath, Resources.ObjectCopy32bitExecutable) + "\"";
            var sizeExecutablePath = "\"" + Path.Combine(toolBasePath, Resources.Size32bitExecutable) + "\"";

            if (postBuildSettingReader["avr32gcc.common.outputfiles.hex"]) {
                var hexBuildActivity = new BuildActivity(objectcopyExecutablePath, Resources.HEX32bitCommandLine, BuildOrder.PostBuild);
                buildActivities.Add(hexBuildActivity);
            }
            if (postBuildSettingReader["avr32gcc.common.outputfiles.eep"]) {
                // Both placeholders are replaced with an empty string, so the EEP command runs
                // without extra section arguments.
                string eepCommand = Resources.EEPCommandLine.Replace("$(additional_sections)", string.Empty).Replace("$(set_additional_sections_address)", string.Empty);
                var eepBuildActivity = new BuildActivity(objectcopyExecutablePath, eepCommand, BuildOrder.PostBuild);
                buildActivities.Add(eepBuildActivity);
            }
            if (postBuildSettingReader["avr32gcc.common.outputfiles.lss"]) {
                var lssBuildActivity = new BuildActivity(objectdumpExecutablePath, Resources.LSSCommandLine, BuildOrder.PostBuild);
                buildActivities.Add(lssBuildActivity);
            }
            if (postBuildSettingReader["avr32gcc.common.outputfiles.srec"]) {
                var srecBuildActivity = new BuildActivity(objectcopyExecutablePath, Resources.SRECCommandLine, BuildOrder.PostBuild);
                buildActivities.Add(srecBuildActivity);
            }
            // The clean step is always added and runs at PostClean, using its executable name from
            // resources without the tool base path.
            var cleanActivity = new BuildActivity(Resources.CleanExecutable, Resources.CustomCleanCommandLine, BuildOrder.PostClean);
            buildActivities.Add(cleanActivity);
            // The size step is always added last, so the result is never empty; with all four
            // switches off it holds only the clean and size activities.
            var sizeBuildActivity = new BuildActivity(sizeExecutablePath, Resources.Size32bitCommandLine, BuildOrder.PostBuild);
            buildActivities.Add(sizeBuildActivity);
            return buildActivities;
        }

        /// <summary>
        /// Returns a log output parser.
        /// </summary>
        public IBuildOutputLogParser GetBuildLogOutputParser() {
            return new BuildLogOutputParserBase();
        }
    }
}
