/*
 * Settings bag for one build configuration, filled slot by slot by the per-configuration setters
 * of AVRStudio5ProjectProperties; any slot that is never set stays null.
 */
using Teltarex.VsIde.AvrStudio.Project.Management; 

namespace ProjectImporter.Core.ProjectConfig
{
    public class ConfigBasedProperties
    {
        public AVRStudio5MemorySettings MemorySettings { get; set; }
        public AVRStudio5ToolchainOptions ToolchainSettings { get; set; }
        public AVRStudio5ExternalMakeFileSettings ExternalMakeFileSettings { get; set; }
        public AVRStudio5FileLevelSettings FileLevelSettings { get; set; }
        public AvrStudio5BuildEventsSettings BuildEventsSettings { get; set; }
    }
}
