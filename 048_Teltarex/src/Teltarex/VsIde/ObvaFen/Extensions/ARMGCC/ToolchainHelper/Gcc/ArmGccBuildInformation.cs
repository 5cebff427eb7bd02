/*
 * Builds the post-build and post-clean steps for an ARM GCC project. It first reads the project's
 * toolchain settings, through the C or C++ options template depending on the language, to see
 * which extra output files are switched on: eep, hex, lss, bin or srec. It then turns each enabled
 * one into an objcopy or objdump activity. A clean step and a size step are always appended.
 */
using System.Collections.Generic;
using System.Linq;

using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Library.Build;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp;


namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc
{

    using System.IO;


    /// <summary>
    /// This is the class that describes the build flow of ARMGCC toolchain.
    /// </summary>
    public class ArmGccBuildInformation : IBuildInformation
    {
        /// <summary>
        /// Folder holding the objdump, objcopy and size executables; their file names from
        /// Resources are combined with it.
        /// </summary>
        private readonly string _toolBasePath;

        private readonly Language _language;


        public ArmGccBuildInformation(string toolBasePath, Language language)
        {
            _toolBasePath = toolBasePath;
            _language = language;
        }

        /// <summary>
        /// Returns exactly five entries, one per output-file property, so the indexer lookups in
        /// GetCustomBuildActivities always find their keys.
        /// </summary>
        private Dictionary<string, bool> GetCustomBuildOptions(string toolchainSettings)
        {
            var customBuildOptions = new Dictionary<string, bool>();

            IToolchainOptionsXmlTemplateProvider toolchainOptionsXmlTemplateProvider;

            // Only Language.C selects the C template; every other language falls back to the C++
            // template.
            if (_language.Equals(Language.C))
            {
                toolchainOptionsXmlTemplateProvider = new CToolchainOptionsXmlTemplateProvider();
            }
            else
            {
                toolchainOptionsXmlTemplateProvider = new CppToolchainOptionsXmlTemplateProvider();
            }

            var toolchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(
                    toolchainSettings, toolchainOptionsXmlTemplateProvider, new Dictionary<string, string>());

            // First throws if the property yields no value. A value that bool.TryParse rejects
            // leaves the flag false. For example, "True" gives true, while "yes" or an empty
            // string gives false.
            var eepFileProp = toolchainProperties.GetToolchainPropertyValue("armgcc.common.outputfiles.eep").First();
            bool producesEepFile;
            bool.TryParse(eepFileProp, out producesEepFile);
            customBuildOptions.Add("armgcc.common.outputfiles.eep", producesEepFile);

            var hexFileProp = toolchainProperties.GetToolchainPropertyValue("armgcc.common.outputfiles.hex").First();
            bool producesHexFile;
            bool.TryParse(hexFileProp, out producesHexFile);
            customBuildOptions.Add("armgcc.common.outputfiles.hex", producesHexFile);

            var lssFileProp = toolchainProperties.GetToolchainPropertyValue("armgcc.common.outputfiles.lss").First();
            bool producesLssFile;
            bool.TryParse(lssFileProp, out producesLssFile);
            customBuildOptions.Add("armgcc.common.outputfiles.lss", producesLssFile);

            var binFileProp = toolchainProperties.GetToolchainPropertyValue("armgcc.common.outputfiles.bin").First();
            bool producesBinFile;
            bool.TryParse(binFileProp, out producesBinFile);
            customBuildOptions.Add("armgcc.common.outputfiles.bin", producesBinFile);

            string producesSrecFileProp = toolchainProperties.GetToolchainPropertyValue("armgcc.common.outputfiles.srec").First();
            bool producesSrecFile;
            bool.TryParse(producesSrecFileProp, out producesSrecFile);
            customBuildOptions.Add("armgcc.common.outputfiles.srec", producesSrecFile);

            return customBuildOptions;
        }

        /// <summary>
        /// Method which describes the toolchain specific activities applicable during AfterBuild.
        /// </summary>
        /// <param name="toolchainSettings">Toolchain settings.</param>
        /// <param name="deviceName">Device name.</param>
        /// <returns>List of activities.</returns>
        public IEnumerable<BuildActivity> GetCustomBuildActivities(string toolchainSettings, string deviceName)
        {
            // Each call re-reads the settings passed in, so nothing is cached between builds.
            var customBuildOptions = GetCustomBuildOptions(toolchainSettings);

            var toolBasePath = _toolBasePath;

            var customBuildActivities = new List<BuildActivity>();

            //Object dump executable path to support LSS
            var objDumpFullPath = "\"" + Path.Combine(toolBasePath, Resources.ObjectDumpExecutable) + "\"";

            //Object copy executable path to support .srec/.bin/.hex output
            var objCopyFullPath = "\"" + Path.Combine(toolBasePath, Resources.ObjectCopyExecutable) + "\"";

            //Size executable path
            var sizeFullPath = "\"" + Path.Combine(toolBasePath, Resources.SizeExecutable) + "\"";

            // The activities are added in this order: bin, hex, eep, lss and srec when enabled,
            // then clean, then size. The executable paths above are quoted, so spaces in the tool
            // folder do not split the command.
            if (customBuildOptions["armgcc.common.outputfiles.bin"])
            {
                var binActivity = new BuildActivity(objCopyFullPath, Resources.BinCommandLine, BuildOrder.Post);
                customBuildActivities.Add(binActivity);
            }

            if (customBuildOptions["armgcc.common.outputfiles.hex"])
            {
                var hexActivity = new BuildActivity(objCopyFullPath, Resources.HexCommandLine, BuildOrder.Post);
                customBuildActivities.Add(hexActivity);
            }

            if (customBuildOptions["armgcc.common.outputfiles.eep"])
            {
                var eepActivity = new BuildActivity(objCopyFullPath, Resources.EEPCommandLine, BuildOrder.Post);
                customBuildActivities.Add(eepActivity);
            }

            if (customBuildOptions["armgcc.common.outputfiles.lss"])
            {
                var lssActivity = new BuildActivity(objDumpFullPath, Resources.LSSCommandLine, BuildOrder.Post);
                customBuildActivities.Add(lssActivity);
            }

            if (customBuildOptions["armgcc.common.outputfiles.srec"])
            {
                var srecActivity = new BuildActivity(objCopyFullPath, Resources.SRECCommandLine, BuildOrder.Post);
                customBuildActivities.Add(srecActivity);
            }

            // The clean executable is used as given in Resources, without _toolBasePath, and it is
            // tagged PostClean instead of Post.
            var cleanActivity = new BuildActivity(Resources.CleanExecutable, Resources.CustomCleanCommandLine, BuildOrder.PostClean);
            customBuildActivities.Add(cleanActivity);

            // Size is added whether or not any extra output file is enabled.
            var sizeActivity = new BuildActivity(sizeFullPath, Resources.SizeCommandLine, BuildOrder.Post);
            customBuildActivities.Add(sizeActivity);

            return customBuildActivities;
        }

        /// <summary>
        /// Method which returns the class instance which parses build log output messages
        /// </summary>
        /// <returns>Gets an instance of build log output parser.</returns>
        public IBuildOutputLogParser GetBuildLogOutputParser()
        {
            // Build log messages go through the shared base parser, with no ARM-specific parsing.
            return new BuildLogOutputParserBase();
        }
    }
}
