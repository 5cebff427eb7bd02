using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using XC8ToolchainOptions.C.ToolchainOptionsUtility;

namespace XC8ToolchainOptions.C
{
    /// <summary>
    /// This class is used to provide  post build commands used by XC8 Language toolchain
    /// </summary>
    public class XC8LanguageBuildInformation : IBuildInformation
    {
        private IBuildOutputLogParser xc8BuildOutputParser;
        private ToolchainPackage package;


        public XC8LanguageBuildInformation(ToolchainPackage defaultPackage)
        {
            xc8BuildOutputParser = new XC8BuildLogOutputParser();
            package = defaultPackage;
        }

        /// <summary>
        /// This method returns instance of custom build output parser object.
        /// Build Engine will use this object to parse the build output
        /// and show the output in various pane like Build output etc
        /// </summary>
        /// <returns>Instance of custom build output parser</returns>
        public IBuildOutputLogParser GetBuildLogOutputParser()
        {
            return xc8BuildOutputParser;
        }

        /// <summary>
        /// Gets the custom build options
        /// </summary>
        /// <param name="toolchainSettings"></param>
        /// <returns></returns>
        private Dictionary<string, bool> GetCustomBuildOptions(string toolchainSettings)
        {
            Dictionary<string, bool> dicCustomBuildOptions = new Dictionary<string, bool>();
            // Settings are read against the same XC8 template, so a property the project XML lacks
            // still comes back with its template default.
            ToolchainProperties prop = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, new XC8CompilerToolchainOptionsXmlTemplateProvider(), new Dictionary<string, string>());
            bool value = false;
            // First() throws if the property yields no values at all. TryParse sets value to false
            // when the text is not a boolean, so an unreadable setting turns its output off rather
            // than failing the build.
            bool.TryParse(prop.GetToolchainPropertyValue("com.norvador.xc8.common.outputfiles.hex").First(), out value);
            // All four keys are always added, and GetCustomBuildActivities indexes them directly,
            // so removing one here makes that lookup throw KeyNotFoundException.
            dicCustomBuildOptions.Add("com.norvador.xc8.common.outputfiles.hex", value);

            bool.TryParse(prop.GetToolchainPropertyValue("com.norvador.xc8.common.outputfiles.eep").First(), out value);
            dicCustomBuildOptions.Add("com.norvador.xc8.common.outputfiles.eep", value);

            bool.TryParse(prop.GetToolchainPropertyValue("com.norvador.xc8.common.outputfiles.usersignatures").First(), out value);
            dicCustomBuildOptions.Add("com.norvador.xc8.common.outputfiles.usersignatures", value);

            bool.TryParse(prop.GetToolchainPropertyValue("com.norvador.xc8.common.outputfiles.lss").First(), out value);
            dicCustomBuildOptions.Add("com.norvador.xc8.common.outputfiles.lss", value);

            return dicCustomBuildOptions;
        }

        /// <summary>
        /// This method returns list of commands to be run as the post build activities.
        /// Commands to be run are specific to a language toolchain.
        /// 
        /// For XC8 language toolchain post build commands for HEX, EEP, LSS and UserSignature
        /// enabled based on the project options selected by user. In addition, command for Clean
        /// up will be returned in this method
        /// </summary>
        /// <param name="toolchainSettings">Toolchain settings specific to a project as XML</param>
        /// <param name="deviceName">Device for which project build is triggered</param>
        /// <returns>List of build commands which will be run  after build is complete</returns>
        public IEnumerable<BuildActivity> GetCustomBuildActivities(string toolchainSettings, string deviceName)
        {

            // The flags are parsed again from the settings XML on every call, so a change to the
            // project options applies on the next build with no cached state.
            Dictionary<string, bool> dicCustomBuildOptions = GetCustomBuildOptions(toolchainSettings);

            // This is used to get hold of toolchain path used to perform custom build
            string avrToolchainBasePath = package.BasePath;
            var activities = new List<BuildActivity>();
            // Quoted because the base path may contain spaces. All three objcopy steps share this
            // one executable path.
            string objCopyExe = Normalize(Path.Combine(avrToolchainBasePath, Resources.ObjectCopyExecutable));
            if (dicCustomBuildOptions["com.norvador.xc8.common.outputfiles.hex"] == true)
            {
                // The HEX, EEP and signature steps share one BuildOrder value. Their relative
                // order is only the order they are added to this list.
                BuildActivity hexConversion = new BuildActivity(objCopyExe, Resources.HEXCommandLine, BuildOrder.StandardOutputFileGeneration);
                activities.Add(hexConversion);
            }
            if (dicCustomBuildOptions["com.norvador.xc8.common.outputfiles.eep"] == true)
            {
                BuildActivity eepGeneration = new BuildActivity(objCopyExe, Resources.EEPCommandLine, BuildOrder.StandardOutputFileGeneration);
                activities.Add(eepGeneration);
            }

            if (dicCustomBuildOptions["com.norvador.xc8.common.outputfiles.usersignatures"] == true)
            {
                BuildActivity usersigGeneration = new BuildActivity(objCopyExe, Resources.GenerateUserSignatureCommandLine, BuildOrder.StandardOutputFileGeneration);
                activities.Add(usersigGeneration);
            }

            if (dicCustomBuildOptions["com.norvador.xc8.common.outputfiles.lss"] == true)
            {
                // An empty result means neither the current nor the legacy objdump location
                // exists. In that case the listing step is silently skipped instead of failing the
                // build.
                string objDumpExe = GetAVRObjDumpUtilityPath(avrToolchainBasePath);
                if (!string.IsNullOrEmpty(objDumpExe))
                {
                    BuildActivity objDumpGeneration = new BuildActivity(objDumpExe, Resources.LSSCommandLine, BuildOrder.StandardOutputFileGeneration);
                    activities.Add(objDumpGeneration);
                }
            }

            // Clean command generation
            BuildActivity cleanCommand = new BuildActivity(Resources.CleanExecutable, Resources.CustomCleanCommandLine, BuildOrder.PostClean);
            // The clean step is added whether or not any output flag is set; it runs when the
            // project is cleaned.
            activities.Add(cleanCommand);
            //End of Clean Command generation //


            return activities;
        }

        private string GetAVRObjDumpUtilityPath(string toolchainBasePath)
        {
            // xc8 build has it inside bin folder inside current version folder
            var objDumpExe = Path.Combine(toolchainBasePath, Resources.ObjectDumpExecutable);
            // The current layout is checked first; the legacy path is used only when objdump is
            // not beside the base path.
            return Normalize(File.Exists(objDumpExe) ? objDumpExe : GetAVRObjDumpUtilityLegacyPath(toolchainBasePath));
        }
        private string GetAVRObjDumpUtilityLegacyPath(string toolchainBasePath)
        {
            // avr8gnu build has it inside bin folder at peer level to folder path
            var objDumpExe = Path.Combine(Path.GetDirectoryName(toolchainBasePath), @"avr", @"bin", Resources.ObjectDumpExecutable);
            if (!File.Exists(objDumpExe))
            {
                return string.Empty;
            }
            return objDumpExe;
        }



        /// <summary>
        /// A null or empty path is passed through unquoted, so callers can still test it with
        /// IsNullOrEmpty. Otherwise the result is wrapped in double quotes.
        /// </summary>
        private string Normalize(string objectDumpExecutable)
        {
            return !string.IsNullOrEmpty(objectDumpExecutable) ? "\"" + objectDumpExecutable + "\"" : objectDumpExecutable;
        }
    }
}
