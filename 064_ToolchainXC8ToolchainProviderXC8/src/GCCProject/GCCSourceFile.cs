namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    using System.Collections.Generic;

    /// <summary>
    /// The parser always sets CustomCompilationSetting to an empty dictionary; Include is null when
    /// the element has no attributes.
    /// </summary>
    public class GCCSourceFile
    {
        /// <summary>
        /// Gets or sets the compile item in the project
        /// </summary>
        public string Include
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Boolean indication if the file is link
        /// </summary>
        public bool IsLink
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Link  file path relative to project directory
        /// </summary>
        public string LinkFileLogicalPath
        {
            get;
            set;
        }

        /// <summary>
        /// Store the configuration and customcompilersetting dictionary.
        /// </summary>
        public Dictionary<string, string> CustomCompilationSetting
        {
            // Keys are configuration names taken from the Condition attribute, and values are the
            // raw element text.
            get;
            set;
        }
    }
}
