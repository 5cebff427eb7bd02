namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a class representing the GCC project
    /// </summary>
    public class GCCProject : IGCCProject
    {
        /// <summary>
        /// Construcotr
        /// </summary>
        /// <param name="projectFilePath"></param>
        public GCCProject(string projectFilePath)
        {
            // The collections are created empty here, so the parser can append to them directly.
            this.ProjectFilePath = projectFilePath;
            this.CompileItems = new List<GCCSourceFile>();
            this.NoneItems = new List<GCCSourceFile>();
            this.FolderItems = new List<GCCFolderNode>();
            this.Configurations = new List<GCCConfiguration>();
        }

        /// <summary>
        /// Stores the struct of source files in project
        /// </summary>
        public string ProjectFilePath { get; set; }

        /// <summary>
        /// Holds the list of compile items present in the GCC Project
        /// </summary>
        public List<GCCSourceFile> CompileItems { get; set; }

        /// <summary>
        /// Holds the collection of files with item type "None"
        /// </summary>
        public List<GCCSourceFile> NoneItems { get; set; }

        /// <summary>
        /// Holds the collection of folder nodes
        /// </summary>
        public List<GCCFolderNode> FolderItems { get; set; }

        /// <summary>
        /// Stores the configurations in the project
        /// </summary>
        public List<GCCConfiguration> Configurations { get; set; }

        #region Public API

        /// <summary>
        /// Device name
        /// </summary>
        private string deviceName = string.Empty;

        /// <summary>
        /// Device name
        /// </summary>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    deviceName = value;
                }
            }
        }

        /// <summary>
        /// Type of the program to be compiled
        /// </summary>
        private string outputType = string.Empty;

        /// <summary>
        /// Type of the program to be compiled
        /// </summary>
        public string OutputType
        {
            get { return outputType; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    outputType = value;
                }
            }
        }

        /// <summary>
        /// AVR gcc version
        /// </summary>
        private Version projectVersion = new Version();

        /// <summary>
        /// AVR gcc version
        /// </summary>
        public Version ProjectVersion
        {
            get { return projectVersion; }
            set
            {
                // Null is ignored; the default value is Version 0.0.
                if (value != null)
                {
                    this.projectVersion = value;
                }
            }
        }

        /// <summary>
        /// ToolChainName
        /// </summary>
        private string toolchainName = string.Empty;

        /// <summary>
        /// Toolchainname
        /// </summary>
        public string ToolChainName
        {
            get { return toolchainName; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    toolchainName = value;
                }
            }
        }
        #endregion
    }
}
