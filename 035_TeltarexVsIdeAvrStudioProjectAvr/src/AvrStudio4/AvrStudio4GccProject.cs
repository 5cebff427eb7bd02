/*
 * Wraps an AVR Studio 4 GCC project that has several named configurations. Its constructors load
 * the project the same way as the assembler project. They set an empty AvrGccPlugin first, and
 * PopulateProjectSpecificFields then replaces it with parsed plugin info. Members that take a
 * configuration name look it up in ConfigList by exact name and use the first match. Device name,
 * output name and active name come from ActiveConfig. GetFileConverter writes both project folders
 * into the plugin's shared FilesInformation before wrapping it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
    /// <summary>
    /// Class containing all GCC C specific details
    /// </summary>
    public class AvrStudio4GccProject : AvrStudio4Project
    {
        /// <summary>
        /// Gets the GCC Plugin information containing all Gcc related plugin
        /// information along with configuration specific plugin information.
        /// </summary>
        /// <value>The Gcc plugin information.</value>
        public AvrGccPluginInfo AvrGccPlugin { get; private set; }

        /// <summary>
        /// The using block closes the project file once its text has been read.
        /// </summary>
        public AvrStudio4GccProject(string projectFileName, string studio5ProjectFolder, string studio4ProjectFolder)
            : base(studio5ProjectFolder, studio4ProjectFolder)
        {
            using (StreamReader myReader = new StreamReader(projectFileName))
            {
                ReadStreamAndInitialize(myReader);
            }
        }
        /// <summary>
        /// The caller keeps ownership of reader; it is read to the end but not disposed here.
        /// </summary>
        public AvrStudio4GccProject(TextReader reader, string studio5ProjectFolder, string studio4ProjectFolder)
            : base(studio5ProjectFolder, studio4ProjectFolder)
        {
            ReadStreamAndInitialize(reader);
        }

        public AvrStudio4GccProject(Avr4ProjectFileHandler avr4ProjectFileHandler, string studio5ProjectFolder, string studio4ProjectFolder)
            : base(studio5ProjectFolder, studio4ProjectFolder)
        {
            // Initialize the avrGcc project
            AvrGccPlugin = new AvrGccPluginInfo();
            LoadProject(avr4ProjectFileHandler);
        }

        /// <summary>
        /// Shared by the path and reader constructors; the whole project text is read into memory
        /// before LoadProject receives it.
        /// </summary>
        private void ReadStreamAndInitialize(TextReader reader)
        {
            AvrGccPlugin = new AvrGccPluginInfo();
            LoadProject(reader.ReadToEnd());
        }


        protected override void PopulateProjectSpecificFields()
        {
           // Replaces the placeholder with the plugin info parsed by ProjectFileHandler, including
           // its configurations and files.
           AvrGccPlugin = ProjectFileHandler.ParseAvrGccPluginInfo();
        }

        /// <summary>
        /// Gets source tree
        /// </summary>
        /// <returns></returns>
        public override SourceTree GetSourceTree()
        {
            // Uses the same file set as GetFileList.
            var files = this.AvrGccPlugin.FilesInformation.GetAllFiles();
            return ConstructSourceTree(files);
        }

        public override IEnumerable<string> GetFileList()
        {
            return this.AvrGccPlugin.FilesInformation.GetAllFiles();
        }

        public override string OutputFileName
        {
            get { return this.AvrGccPlugin.ActiveConfig.OutputFileName; }
        }

        public override string DeviceName
        {
            get { return this.AvrGccPlugin.ActiveConfig.Part; }
        }

        public override string Language
        {
            get { return "C"; }
        }

        public override string GetActiveConfigName()
        {
            return this.AvrGccPlugin.ActiveConfig.Name;
        }

        public override IToolchainConverter CreateToolChainConverter(string configName, string sourceFolder)
        {
            // An empty string is also rejected with ArgumentNullException, not only null.
            if (string.IsNullOrEmpty(configName))
            {
                throw new System.ArgumentNullException("configName");
            }

            // Uses an ordinal, case-sensitive name match; if two configurations share a name, the
            // first in ConfigList wins.
            var config = this.AvrGccPlugin.ConfigList.Where(configuration => configuration.Name == configName).FirstOrDefault();
            if (config != null)
            {
                // The device passed is DeviceName, the active configuration's part, even when
                // configName picks another configuration.
                return new GccToolChainConverter(config, sourceFolder, this.Studio5ProjectFolder, this.DeviceName);
            }
            else
            {
                // A name that matches no configuration ends here with InvalidOperationException
                // rather than a null converter.
                throw new System.InvalidOperationException(string.Format("Configuration with name {0} nor found in AVR Studio 4 Project.", configName));
            }
        }

        public override IAVRStudio4To5MemorySettingsConverter GetMemorySettingsConverter()
        {
            return new GccMemorySettingsConverter();
        }

        public override IAVRStudio4MemorySettings GetMemorySettingsByConfigurationName(string configName)
        {
            var configuration = GetConfigByName(configName);
            if (configuration == null)
            {
                // A name with no matching configuration raises this exception instead of returning
                // null.
                throw new System.NullReferenceException(string.Format("Unable to obtain configuration for the name {0}", configName));
            }
            return configuration.MemorySettings;
        }
        public override ExternalMakeFileConverter GetExternalMakeFileConverter(string configName, string SourceFolder, string TargetFolder)
        {
            // GetConfigByName returns null when no configuration matches, and that null is passed
            // to the converter unchanged.
            return new ExternalMakeFileConverter(GetConfigByName(configName),SourceFolder,TargetFolder);
        }

        private AvrStudio4GccProjectConfigProperties GetConfigByName(string configName)
        {
            // Returns the first configuration whose name equals configName by ordinal comparison,
            // or null when none does.
            return (this.AvrGccPlugin.ConfigList.Where(config => config.Name == configName)).FirstOrDefault();
        }

        public override IEnumerable<string> GetConfigNames()
        {
            // ToList takes a snapshot in ConfigList order; duplicate names are kept.
            return this.AvrGccPlugin.ConfigList.Select(config => config.Name).ToList();
        }


        public override FilesConverter GetFileConverter()
        {
            // Changes the plugin's own FilesInformation, so every later reader of it sees these
            // folders too.
            this.AvrGccPlugin.FilesInformation.RootPath = this.Studio4ProjectFolder;
            this.AvrGccPlugin.FilesInformation.Studio5ProjectFolder = this.Studio5ProjectFolder;
            return new FilesConverter(this.AvrGccPlugin.FilesInformation);
        }
        public override FileLevelSettingConverter GetFileLevelSettingConverter(string configName)
        {
            // As with the make-file converter, a name that matches nothing passes null through.
            return new FileLevelSettingConverter(GetConfigByName(configName));
        }
        public override ProjectLevelToolchainSettingsConverter GetProjectLevelToolchainSettingsConverter()
        {
            // These settings come from the plugin, not from a configuration, so one converter
            // serves the whole project.
            return new ProjectLevelToolchainSettingsConverter(AvrGccPlugin.UsesWinAvrToolchain, AvrGccPlugin.GccLoc, AvrGccPlugin.MakeLoc);
        }
    }
}
