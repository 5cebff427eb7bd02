/*
 * Wraps an AVR Studio 4 assembler project for conversion. Each constructor first sets AvrAssembler
 * to an empty object, then hands either the whole project text or a ready file handler to the base
 * LoadProject. The PopulateProjectSpecificFields override replaces AvrAssembler with the settings
 * parsed by ProjectFileHandler. The file list, source tree, output name and all converters are
 * then built from that object. The project exposes one configuration, "default", and its memory
 * settings do not depend on a configuration name.
 */
using System.Collections.Generic;
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
    /// <summary>
    /// Class containing all assembley specific details
    /// </summary>
    public class AvrStudio4AssemblerProject:AvrStudio4Project
    {
        /// <summary>
        /// Gets or sets Assembler information containing all assembler
        /// specific project settings.
        /// </summary>
        /// <value>The assembler.</value>
        public AvrAssemblerInfo AvrAssembler { get; private set; }

        /// <summary>
        /// Opens the project file by path; the using block closes the file once its text has been
        /// read, so the file is not held open after construction.
        /// </summary>
        public AvrStudio4AssemblerProject(string projectFileName, string studio5ProjectFolder, string studio4ProjectFolder)
            : base(studio5ProjectFolder, studio4ProjectFolder)
        {
            using (StreamReader myReader = new StreamReader(projectFileName))
            {
                ReadStreamAndInitialize(myReader);
            }
        }

        /// <summary>
        /// The caller keeps ownership of reader: it is read to the end but not disposed here.
        /// </summary>
        public AvrStudio4AssemblerProject(TextReader reader, string studio5ProjectFolder, string studio4ProjectFolder)
            : base(studio5ProjectFolder, studio4ProjectFolder)
        {
            ReadStreamAndInitialize(reader);
        }

        public AvrStudio4AssemblerProject(Avr4ProjectFileHandler avr4ProjectFileHandler, string studio5ProjectFolder, string studio4ProjectFolder)
            : base(studio5ProjectFolder, studio4ProjectFolder)
        {
            // Sets an empty placeholder before loading, the same as ReadStreamAndInitialize does
            // for the text-based constructors.
            this.AvrAssembler = new AvrAssemblerInfo();
            LoadProject(avr4ProjectFileHandler);
        }

        /// <summary>
        /// Shared by the path and reader constructors; the whole project text is read into memory
        /// before LoadProject receives it.
        /// </summary>
        private void ReadStreamAndInitialize(TextReader reader)
        {
            this.AvrAssembler = new AvrAssemblerInfo();
            LoadProject(reader.ReadToEnd());
        }

        protected override void PopulateProjectSpecificFields()
        {
            // Replaces the constructor's placeholder with the assembler settings parsed by
            // ProjectFileHandler.
            AvrAssembler = ProjectFileHandler.ParseAvrAssemblerInfo();
        }

        public override SourceTree GetSourceTree()
        {
            var files = this.AvrAssembler.GetAllFiles();
            return this.ConstructSourceTree(files);
        }

        public override string OutputFileName
        {
            // For example, an ObjectName of "blink" gives "blink.obj".
            get { return this.AvrAssembler.ObjectName + ".obj"; }
        }

        public override string DeviceName
        {
            // Takes the device from the debug target's current part, not from a configuration as
            // the GCC project does.
            get { return this.DebugTarget.CurrentPart; }
        }

        public override string Language
        {
            get { return "ASSEMBLY"; }
        }

        public override IEnumerable<string> GetFileList()
        {
            return this.AvrAssembler.GetAllFiles();
        }

        public override IToolchainConverter CreateToolChainConverter(string configName, string targetFolder)
        {
            // configName and targetFolder are not used; the converter always reads from
            // Studio4ProjectFolder and gets the device from DeviceName.
            return new AssemblerToolchainConverter(AvrAssembler, this.Studio4ProjectFolder, this.Studio5ProjectFolder, this.DeviceName);
        }

        public override IEnumerable<string> GetConfigNames()
        {
            // A single fixed name, matching GetActiveConfigName.
            return new List<string>() { "default" };
        }

        public override string GetActiveConfigName()
        {
            return "default";
        }

        public override IAVRStudio4MemorySettings GetMemorySettingsByConfigurationName(string configName)
        {
            // Returns a new settings object on every call, whatever configName is.
            return new AVRStudio4AssemblerMemorySettings();
        }

        /// <summary>
        /// Create instance of memory converter specific to assembler project type
        /// </summary>
        /// <returns></returns>
        public override IAVRStudio4To5MemorySettingsConverter GetMemorySettingsConverter()
        {
            return new AssemblerMemorySettingsConverter();
        }
        public override FilesConverter GetFileConverter()
        {
            // Builds a fresh FilesInformation on each call, so the assembler settings are not
            // changed.
            var files = new FilesInformation() { RootPath = this.Studio4ProjectFolder,Studio5ProjectFolder= this.Studio5ProjectFolder };
            files.SourceFileList.AddRange(this.AvrAssembler.GetAllFiles());
            // The entry file is picked by AvrAssembler from its own file list.
            files.EntryFilePath = this.AvrAssembler.GetBestEntryFilePath();
            return new FilesConverter(files);
        }

        public override AssemblerBuildEventsConverter GetBuildEventsConverter()
        {
            return new AssemblerBuildEventsConverter(AvrAssembler);
        }
    }
}
