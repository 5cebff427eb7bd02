/*
 * Wraps a parsed Eclipse project as an AVR32 project whose build configurations come from a
 * subclass. The constructor copies the name, the active configuration name, the references and the
 * project information from the Eclipse project. It also keeps the Eclipse project itself, for the
 * directory and the C or C++ flag. ActiveConfiguration looks the stored name up in
 * GetBuildConfigurations on every access. IsDeviceSupported, DeviceName and Language all go
 * through it, so in a subclass whose GetBuildConfigurations throws, those members throw too.
 */
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using System.Collections.Generic;
using System.IO;


namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public abstract class AVR32Project
    {
        /// <summary>
        /// Kept for the directory and the C++ flag; the ProjectInformation property below is a
        /// separate reference that can be reassigned.
        /// </summary>
        private EclipseProject project;
        private const string DefaultLanguage = "C";
        private const string AlternateLanguage = "CPP";
        
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public abstract BuildType BuildType { get; }
        public DirectoryInfo ProjectDirectoryInfo
        {
            get { return project.ProjectDirectoryInfo; }
        }

        public string ActiveConfigurationName { get; set; }

        public ManagedBuildConfiguration GetBuildConfiguration(string configurationName)
        {
            // Returns null when no name matches and the first match when several do; the
            // configurations are fetched again on every call.
            return GetBuildConfigurations().Where(c => c.Name == configurationName).FirstOrDefault();
        }

        public abstract IEnumerable<ManagedBuildConfiguration> GetBuildConfigurations();

        public ProjectInfo ProjectInformation { get; set; }

        public bool IsDeviceSupported
        {
            get
            {
                // Gives false as soon as any link of the chain is missing, rather than throwing.
                return ActiveConfiguration != null &&
                        ActiveConfiguration.ToolChainInfo != null &&
                        ActiveConfiguration.ToolChainInfo.CCompilerToolInfo != null &&
                        ActiveConfiguration.ToolChainInfo.CCompilerToolInfo.IsDeviceSupported;
            }
        }

        public string DeviceName
        {
            get
            {
                if (ActiveConfiguration != null &&
                    ActiveConfiguration.ToolChainInfo != null &&
                    ActiveConfiguration.ToolChainInfo.CCompilerToolInfo != null)
                {
                    return ActiveConfiguration.ToolChainInfo.CCompilerToolInfo.DeviceName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string Language
        {
            get
            {
                if (ActiveConfiguration != null)
                {
                    // Reads the wrapped project's information, not the ProjectInformation
                    // property, so reassigning that property does not change the result; with no
                    // active configuration the result is C.
                    if (project.ProjectInformation.IsCppProject == false)
                    {
                        return AVR32Project.DefaultLanguage;
                    }
                    else
                    {
                        return AVR32Project.AlternateLanguage;
                    }
                }
                else
                {
                    return AVR32Project.DefaultLanguage;
                }
            }
        }

        protected AVR32Project(EclipseProject project)
        {
            this.project = project;
            this.ActiveConfigurationName = project.ActiveConfiguration;
            this.Name = project.ProjectDirectoryInfo.Name;
            this.DependencyProjectNames = project.ProjectReferences;
            this.ProjectInformation = project.ProjectInformation;
        }
        public virtual IEnumerable<string> DependencyProjectNames
        {
            get; protected set;
        }

        public ManagedBuildConfiguration ActiveConfiguration
        {
            get
            {
                return GetBuildConfiguration(ActiveConfigurationName);
            }
        }

        protected abstract void Log();
    }
}
