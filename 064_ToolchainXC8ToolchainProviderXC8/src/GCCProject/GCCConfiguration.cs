namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    using ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// Represents a configatuartion in GCCProject
    /// </summary>
    public class GCCConfiguration
    {
        public GCCConfiguration()
        {
            // Every configuration starts with empty GCC options, which addToolchainSettings
            // replaces only when a ToolchainSettings element exists.
            this.toolchainOptions = new GCCProjectToolchainOptions();
        }

        /// <summary>
        /// Holds the toolchain options
        /// </summary>
        private ProjectToolchainOptions toolchainOptions;

        /// <summary>
        /// Holds the name of the configuration
        /// </summary>
        private string configName = string.Empty;

        /// <summary>
        /// Holds the pre build event command
        /// </summary>
        private string preBuildEventCommand = string.Empty;

        /// <summary>
        /// Holds the post build event command
        /// </summary>
        private string postBuildEventCommand = string.Empty;

        /// <summary>
        /// Holds the output path
        /// </summary>
        private string outputPath = string.Empty;

        /// <summary>
        /// Gets or sets the name of the configuration
        /// </summary>
        public string ConfigName
        {
            get { return configName; }
            set
            {
                // Null and empty values are ignored, so a property keeps its first non-empty value
                // and never reverts to empty. The same rule applies to the other string setters.
                if (!string.IsNullOrEmpty(value))
                {
                    configName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the toolchain options
        /// </summary>
        public ProjectToolchainOptions ToolchainOptions
        {
            get { return toolchainOptions; }
            // Unlike the string properties, this setter accepts null.
            set { toolchainOptions = value; }
        }

        /// <summary>
        /// Gets or sets the PrebuildEvent commands
        /// </summary>
        public string PreBuildEventCommand
        {
            get { return preBuildEventCommand; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    preBuildEventCommand = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the PostBuildEvent commands
        /// </summary>
        public string PostBuildEventCommand
        {
            get { return postBuildEventCommand; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    postBuildEventCommand = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the OutPut Path
        /// </summary>
        public string OutputPath
        {
            get { return outputPath; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    outputPath = value;
                }
            }
        }
    }
}
