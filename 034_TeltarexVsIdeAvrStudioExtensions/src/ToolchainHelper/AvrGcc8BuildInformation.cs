using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Library.Build;
#if AVRASF
using AvrGccToolchainSupportPack.AvrStudio.Extensions.AVRGCC.Properties;
#else
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Properties;
#endif

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    internal class AvrGcc8BuildInformation : IBuildInformation
    {
        private readonly string _toolBasePath;
        private readonly Language _language;

        public AvrGcc8BuildInformation(string toolBasePath, Language language)
        {
            this._toolBasePath = toolBasePath;
            this._language = language;
        }

        private IList<string> GetFlashMemorySegments(string toolchainSettings)
        {
            AvrGccToolchainOptionsXmlTemplateProvider gccTemplateProvider;
            string             segmentName;
            IList<string>      segments;
            switch (this._language)
            {
                case Language.C:
                    gccTemplateProvider =
                        new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C);
                    segmentName = "avrgcc.linker.memorysettings.Flash";
                    break;
                default:
                    gccTemplateProvider =
                        new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.CPP);
                    segmentName = "avrgcccpp.linker.memorysettings.Flash";
                    break;
            }
            ToolchainProperties properties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, gccTemplateProvider, new Dictionary<string, string>());
            if (
                !properties.TryGetToolchainPropertyValue(segmentName, out segments))
                return null;

            return segments.ToList();
        }

        private IList<string> GetEepromMemorySegments(string toolchainSettings)
        {
            AvrGccToolchainOptionsXmlTemplateProvider gccTemplateProvider;
            string             segmentName;
            IList<string>      segments;
            switch (this._language)
            {
                case Language.C:
                    gccTemplateProvider =
                        new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C);
                    segmentName = "avrgcc.linker.memorysettings.Eeprom";
                    break;
                default:
                    gccTemplateProvider =
                        new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.CPP);
                    segmentName = "avrgcccpp.linker.memorysettings.Eeprom";
                    break;
            }
            ToolchainProperties properties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, gccTemplateProvider, new Dictionary<string, string>());
            if (
                !properties.TryGetToolchainPropertyValue(segmentName, out segments))
                return null;
            return segments.ToList();
        }

        private string GetMemorySegmentName(string segment)
        {
            if (string.IsNullOrEmpty(segment))
                return string.Empty;

            return segment.Substring(0, segment.IndexOf('='));
        }

        private IList<string> GetSramMemorySegments(string toolchainSettings)
        {
            AvrGccToolchainOptionsXmlTemplateProvider gccTemplateProvider;
            string             segmentName;
            IList<string>      segments;
            switch (this._language)
            {
                case Language.C:
                    gccTemplateProvider =
                        new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C);
                    segmentName = "avrgcc.linker.memorysettings.Sram";
                    break;
                default:
                    gccTemplateProvider =
                        new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.CPP);
                    segmentName = "avrgcccpp.linker.memorysettings.Sram";
                    break;
            }
            ToolchainProperties properties = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, gccTemplateProvider, new Dictionary<string, string>());
            if (
                !properties.TryGetToolchainPropertyValue(segmentName, out segments))
                return null;
            return segments.ToList();
        }

        private Dictionary<string, bool> GetCustomBuildOptions(string toolchainSettings)
        {
            Dictionary<string, bool> customBuildOptions = new Dictionary<string, bool>();
            var gccTemplateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C);
            var properties          = ToolchainProjectPropertyManager.GetProjectProperties(toolchainSettings, gccTemplateProvider, new Dictionary<string, string>());

            bool boolVal;
            bool.TryParse(properties.GetToolchainPropertyValue("avrgcc.common.outputfiles.hex").First(), out boolVal);
            customBuildOptions.Add("avrgcc.common.outputfiles.hex", boolVal);

            bool.TryParse(properties.GetToolchainPropertyValue("avrgcc.common.outputfiles.lss").First(), out boolVal);
            customBuildOptions.Add("avrgcc.common.outputfiles.lss", boolVal);

            bool.TryParse(properties.GetToolchainPropertyValue("avrgcc.common.outputfiles.eep").First(), out boolVal);
            customBuildOptions.Add("avrgcc.common.outputfiles.eep", boolVal);

            bool.TryParse(properties.GetToolchainPropertyValue("avrgcc.common.outputfiles.srec").First(), out boolVal);
            customBuildOptions.Add("avrgcc.common.outputfiles.srec", boolVal);

            bool.TryParse(properties.GetToolchainPropertyValue("avrgcc.common.outputfiles.usersignatures").First(), out boolVal);
            customBuildOptions.Add("avrgcc.common.outputfiles.usersignatures", boolVal);

            return customBuildOptions;
        }

        public IEnumerable<BuildActivity> GetCustomBuildActivities(string toolchainSettings, string deviceName)
        {
            Dictionary<string, bool> customBuildOptions = GetCustomBuildOptions(toolchainSettings);
            string toolBasePath = _toolBasePath;
            List<BuildActivity> buildActivities = new List<BuildActivity>();
            IList<string> eepSegments = GetEepromMemorySegments(toolchainSettings);
            string objectDump = "\"" + Path.Combine(toolBasePath, Resources.ObjectDump8bitExecutable) + "\"";
            string objectCopy = "\"" + Path.Combine(toolBasePath, Resources.ObjectCopy8bitExecutable) + "\"";
            string sizeExecutable = "\"" + Path.Combine(toolBasePath, Resources.Size8bitExecutable) + "\"";
            string commandLine = string.Empty;

            //Generate HEX File
            if (customBuildOptions["avrgcc.common.outputfiles.hex"])
            {
                commandLine = RemoveSegments(Resources.HEX8bitCommandLine, eepSegments);
                BuildActivity genHexFileCustomBuildActivity = new BuildActivity(objectCopy, commandLine, BuildOrder.AfterBuild);
                buildActivities.Add(genHexFileCustomBuildActivity);
            }

            //Generate EEP File
            if (customBuildOptions["avrgcc.common.outputfiles.eep"])
            {
                commandLine = AddSegments(Resources.EEPCommandLine, eepSegments);
                BuildActivity genEepFileCustomBuildActivity = new BuildActivity(objectCopy, commandLine, BuildOrder.AfterBuild);
                buildActivities.Add(genEepFileCustomBuildActivity);
            }

            //Generate LSS file
            if (customBuildOptions["avrgcc.common.outputfiles.lss"])
            {
                BuildActivity genListingFileCustomBuildActivity = new BuildActivity(objectDump, Resources.LSSCommandLine, BuildOrder.AfterBuild);
                buildActivities.Add(genListingFileCustomBuildActivity);
            }

            //Generate SREC file
            if (customBuildOptions["avrgcc.common.outputfiles.srec"])
            {
                BuildActivity generateSrecFileCustomBuildActivity = new BuildActivity(objectCopy, Resources.SRECCommandLine, BuildOrder.AfterBuild);
                buildActivities.Add(generateSrecFileCustomBuildActivity);
            }

            //Generate user signature file
            if (customBuildOptions["avrgcc.common.outputfiles.usersignatures"])
            {
                BuildActivity generateUserSignatureFileCustomBuildActivity = new BuildActivity(objectCopy, Resources.GenerateUserSignatureCommandLine, BuildOrder.AfterBuild);
                buildActivities.Add(generateUserSignatureFileCustomBuildActivity);
            }

            //Clean project files
            BuildActivity genCleanCustomBuildActivity = new BuildActivity(Resources.CleanExecutable, Resources.CustomCleanCommandLine, BuildOrder.PostClean);
            buildActivities.Add(genCleanCustomBuildActivity);

            //Size command
            BuildActivity generateSizeCustomBuildActivity = new BuildActivity(sizeExecutable, Resources.Size8bitCommandLine, BuildOrder.AfterBuild);
            buildActivities.Add(generateSizeCustomBuildActivity);
            return buildActivities;
        }

        private string AddSegments(string basicCommandLine, IEnumerable<string> memorySegments)
        {
            StringBuilder sectionsBuilder = new StringBuilder();
            StringBuilder addressSectionBuilder = new StringBuilder();
            foreach (string memorySegment in memorySegments)
            {
                sectionsBuilder.Append("  -j ");
                sectionsBuilder.Append(GetMemorySegmentName(memorySegment));

                addressSectionBuilder.Append(" --change-section-lma ");
                addressSectionBuilder.Append(memorySegment);
            }
            basicCommandLine = basicCommandLine.Replace("$(additional_sections)", sectionsBuilder.ToString());
            basicCommandLine = basicCommandLine.Replace("$(set_additional_sections_address)",
                addressSectionBuilder.ToString());
            return basicCommandLine;
        }

        private string RemoveSegments(string basicCommandline, IEnumerable<string> removeItems)
        {
            return removeItems.Aggregate(basicCommandline,
                                         (current, removeItem) =>
                                             current + "  -R " + this.GetMemorySegmentName(removeItem));
        }

        public IBuildOutputLogParser GetBuildLogOutputParser()
        {
            return new BuildLogOutputParserBase();
        }

    }
}
