/*
 * Exposes one project configuration's build settings as properties that read and write
 * configuration properties through ProjectConfigEx, while toolchain name, flavour and the current
 * toolchain come from the owning AvrProjectNode. The toolchain option getters parse the stored
 * Language value and cast the current toolchain to the matching compiler or assembler interface,
 * building options from the raw ToolchainSettings string and the avrdevice value. Changes to
 * toolchain settings or the output file set ForceRecompile. The two external makefile properties
 * recompute OutputDirectory whenever either one changes. Most setters write only when the new
 * value differs from the current one.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Runtime.InteropServices;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Build.Evaluation;
    using Microsoft.Build.Execution;
    using Microsoft.Build.Utilities;

    using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
    using global::ObvaFen.Services;
    using global::ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// Object that represents the configuration properties of a project configuration
    /// </summary>
    [ComVisible(true), CLSCompliant(false)]
    public abstract class AvrProjectConfigProperties : ProjectConfigPropertiesEx
	{
		#region Private Fields

        /// <summary>
        /// Handle to the Project.
        /// </summary>
        private AvrProjectNode projectNode = null;


		/// <summary>
		/// Raised only by the ToolchainOptions setter, through OnPTCOChanged, after the new
		/// settings have been stored.
		/// </summary>
		public event EventHandler PTCOChanged;
		#endregion

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="projectConfigEx">A reference to the config object</param>
		public AvrProjectConfigProperties(ProjectConfigEx projectConfigEx)
            : base(projectConfigEx)
		{
            // The cast throws InvalidCastException if the config's project manager is not an
            // AvrProjectNode; every toolchain lookup below depends on this field.
            projectNode = (AvrProjectNode)projectConfigEx.ProjectMgr;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Name of this configuration
		/// </summary>
		public string Name
		{
			get { return this.ProjectConfigEx.ConfigName;}
		}

        /// <summary>
        /// This field make sure that we do a clean build on build or start debugging.
        /// Then when we do a clean build after compilation we want to set this back to false
        /// (set ForceRecompile = false after OnAfterCleanBuild event).
        /// </summary>
        public bool ForceRecompile { get; set; }
		
		/// <summary>
		/// Gets/Sets the Pre Build Event Command Line
		/// </summary>
		public string PreBuildEventCommand
		{
            // The setter compares against this unevaluated value, so writing back the same raw
            // text causes no property write.
            get { return ProjectConfigEx.GetUnevaluatedConfigurationProperty("PreBuildEvent"); }
			set
			{
				if (this.PreBuildEventCommand != value)
					this.ProjectConfigEx.SetConfigurationProperty("PreBuildEvent", value);
			}
		}

		/// <summary>
		/// Gets/Sets the Post Build Event Command Line
		/// </summary>
		public string PostBuildEventCommand
		{
            get { return ProjectConfigEx.GetUnevaluatedConfigurationProperty("PostBuildEvent"); }
			set 
			{
				if (this.PostBuildEventCommand != value)
					this.ProjectConfigEx.SetConfigurationProperty("PostBuildEvent", value);
			}
		}


        /// <summary>
        /// This method retrieves the toolchain settings from the project file and forces a rebuild
        /// </summary>
        private string ToolchainSettings
        {
            get
            {
                // Read per configuration through GetConfigProperty, unlike ToolchainFlavour and
                // ToolchainName, which are read from the project node.
                return GetConfigProperty("ToolchainSettings");
            }
            set
            {
                this.ProjectConfigEx.SetConfigurationProperty("ToolchainSettings", value);
                // No comparison is made here, so every assignment, even of the current value,
                // marks the configuration for a full rebuild.
                ForceRecompile = true;
            }
        }

        /// <summary>
        /// This method reads the tool flavour from the project file. 
        /// </summary>
        public virtual string ToolchainFlavour
        {
            get
            {
                return projectNode.GetProjectProperty("ToolchainFlavour");
            }
            set
            {
                // A null value throws NullReferenceException at ToString before anything is
                // written.
                this.ProjectConfigEx.SetConfigurationProperty("ToolchainFlavour", value.ToString());
            }
        }

        /// <summary>
        /// This method reads the tool name from the project file
        /// </summary>
        public virtual string ToolchainName
        {
            get
            {
                return projectNode.GetProjectProperty("ToolchainName");
            }
        }



        /// <summary>
        /// this method gets the toolchain options object from the project file
        /// </summary>
        public virtual ProjectToolchainOptions ToolchainOptions
        {
            get
            {
                IToolchain toolchain = projectNode.GetCurrentToolchain();
                // Enum.Parse throws if Language is missing or is not a member name of Language, so
                // this getter assumes the property is always present.
                Language language = (Language)Enum.Parse(typeof(Language), GetConfigProperty("Language"));
                ProjectToolchainOptions options = null;

                // Only C and CPP produce options; any other language, such as ASSEMBLY, returns
                // null. The casts throw InvalidCastException if the current toolchain lacks the
                // matching interface.
                switch (language)
                {
                    case Language.C:
                        options = ((ICCompilerToolchain)toolchain).CreateProjectToolchainOptions(ToolchainSettings, GetConfigProperty("avrdevice"));
                        break;
                    case Language.CPP:
                        options = ((ICppCompilerToolchain)toolchain).CreateProjectToolchainOptions(ToolchainSettings, GetConfigProperty("avrdevice"));
                        break;
                }

                return options;
            }
            set
            {
                // The options are stored as their string form, the same text the getter later
                // passes back into CreateProjectToolchainOptions.
                string valueToStore = value.ToString();

                this.ProjectConfigEx.SetConfigurationProperty("ToolchainSettings", valueToStore);
                ForceRecompile = true;

                // Raised last, so handlers see the stored settings and ForceRecompile already set.
                OnPTCOChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method reads the assembler toolchain options from the project file
        /// </summary>
        public virtual AssemblerToolchainOptions AssemblerToolchainOptions
        {
            get
            {
                AssemblerToolchainOptions options = null;
                Language language = (Language)Enum.Parse(typeof(Language), GetConfigProperty("Language"));
                // The counterpart of ToolchainOptions: only ASSEMBLY projects get options, and C
                // or C++ projects get null.
                if (language == Language.ASSEMBLY)
                {
                    options = ((IAssemblerToolchain)projectNode.GetCurrentToolchain()).CreateAssemblerToolchainOptions(ToolchainSettings, GetConfigProperty("avrdevice"));
                }
                return options;
            }
            set
            {
                this.ProjectConfigEx.SetConfigurationProperty("ToolchainSettings", value.ToString());
                ForceRecompile = true;
            }
        }
		
        public bool UsesExternalMakeFile
        {
            get
            {
                // A missing property counts as "False"; bool.Parse ignores case but throws
                // FormatException for any other text, such as "yes".
                return bool.Parse(GetConfigProperty("UsesExternalMakeFile") ?? "False");
            }

            set
            {
                if (this.UsesExternalMakeFile != value)
                {
                    this.ProjectConfigEx.SetConfigurationProperty("UsesExternalMakeFile", value.ToString());
                    // Runs after the new flag is stored, pairing it with the current makefile path
                    // to recompute OutputDirectory.
                    SetOutputDirectoryIfExternalMakeFileOptionIsTurnedOn(value, this.ExternalMakeFilePath);
                }
            }
        }

        public string ExternalMakeFilePath
        {
            get
            {
                return this.GetConfigProperty("ExternalMakeFilePath") ?? "";
            }

            set
            {
                if (this.ExternalMakeFilePath != value)
                {
                    this.ProjectConfigEx.SetConfigurationProperty("ExternalMakeFilePath", value);
                    // Passes the new path with the stored flag, so OutputDirectory follows the
                    // makefile's folder only while the external makefile option is on.
                    SetOutputDirectoryIfExternalMakeFileOptionIsTurnedOn(this.UsesExternalMakeFile, value);
                }
            }
        }
        
        public string BuildTarget
        {
            get
            {
                return GetConfigProperty("BuildTarget") ?? "";
            }

            set
            {
                if (this.BuildTarget != value)
                    this.ProjectConfigEx.SetConfigurationProperty("BuildTarget", value);
            }
        }

        public string CleanTarget
        {
            get
            {
                return GetConfigProperty("CleanTarget") ?? "";
            }

            set
            {
                if (this.CleanTarget != value)
                    this.ProjectConfigEx.SetConfigurationProperty("CleanTarget", value);
            }
        }

        public string OutputFile
        {
            get
            {
                // String concatenation treats a missing part as empty: OutputFileName "app" and
                // OutputFileExtension ".elf" give "app.elf", and both missing give an empty
                // string.
                return GetConfigProperty("OutputFileName") + GetConfigProperty("OutputFileExtension") ?? "";
            }

            set
            {
                // Set before the comparison, so even assigning the current file name marks a
                // rebuild.
                this.ForceRecompile = true;
                if (this.OutputFile != value)
                {
                    // The value is split into name and extension: "bin/app.elf" stores "app" and
                    // ".elf", and the "bin" folder is not kept.
                    this.ProjectConfigEx.SetConfigurationProperty("OutputFileName", Path.GetFileNameWithoutExtension(value));
                    this.ProjectConfigEx.SetConfigurationProperty("OutputFileExtension", Path.GetExtension(value));
                }
            }
        }

        public string OutputType
        {
            get
            {
                return GetConfigProperty("OutputType") ?? "";
            }

            set
            {
                if (this.OutputType != value)
                    this.ProjectConfigEx.SetConfigurationProperty("OutputType", value.ToString());
            }
        }

        public string OutputDirectory
        {
            get
            {
                return GetConfigProperty("OutputDirectory") ?? "";
            }

            set
            {
                if (this.OutputDirectory != value)
                    this.ProjectConfigEx.SetConfigurationProperty("OutputDirectory", value.ToString());
            }
        }

        /// <summary>
        /// When the option is on, OutputDirectory becomes the makefile's folder; when it is off,
        /// the value from the common property group (empty if absent) is copied into this
        /// configuration.
        /// </summary>
        private void SetOutputDirectoryIfExternalMakeFileOptionIsTurnedOn(bool usesExternalMakeFile, string makeFilePath)
        {
            try
            {
                if (usesExternalMakeFile)
                {
                    string directoryName = GetDirectoryName(makeFilePath);
                    // A relative folder is anchored to the project directory: "make\Makefile"
                    // gives "$(MSBuildProjectDirectory)\make". Rooted folders are kept as they
                    // are, and an empty folder is stored empty.
                    if (!string.IsNullOrEmpty(directoryName) && !Path.IsPathRooted(directoryName))
                    {
                        directoryName = Path.Combine("$(MSBuildProjectDirectory)", directoryName);
					}
                    ProjectConfigEx.SetConfigurationProperty("OutputDirectory", directoryName);
                }
                else
                {
                    string currentPropertyValue = ProjectConfigEx.GetPropertyInCommonGroup("OutputDirectory") ?? "";
                    ProjectConfigEx.SetConfigurationProperty("OutputDirectory", currentPropertyValue);
                }
            }
            catch
            {
                // Any exception here is reported as an error status with code 1000 instead of
                // propagating, after the caller's own property write has already happened.
                ATServiceProvider.StatusService.ReportStatus(new Status(1000, StatusSeverity.Error, makeFilePath + "contains Invalid characters"));
            }
        }

        private string GetConfigProperty(string propertyName)
        {
            // Every configuration read in this class goes through here with the same two flags, so
            // they all resolve values the same way.
            return this.ProjectConfigEx.GetConfigurationProperty(propertyName, true, true);
        }

        /// <summary>
        /// Extracts the directory path from the given path
        /// </summary>
        /// <param name="path">Path to be extracted from</param>
        /// <returns>Name of directory at given path</returns>
        internal static string GetDirectoryName(string path)
        {
            string directory;

            // Null or whitespace input is returned unchanged; otherwise "src\Makefile" gives
            // "src", and a root such as "C:\", for which Path.GetDirectoryName returns null, gives
            // an empty string.
            if (!string.IsNullOrWhiteSpace(path))
            {
                directory = Path.GetDirectoryName(path);

                if (directory == null)
                {
                    return string.Empty;
                }
            }
            else
            {
                directory = path;
            }

            return directory;
        }

        protected virtual void OnPTCOChanged(EventArgs e)
        {
            // With no subscribers the event field is null, so nothing is invoked.
            if (this.PTCOChanged != null)
			{
				this.PTCOChanged(this, e);
			}
        }

		#endregion
    }
}
