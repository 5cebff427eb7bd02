/*
 * Collects the settings read from an imported project. Project-wide parts are held in properties,
 * and per-configuration parts are held in one ConfigBasedProperties for each configuration name.
 * The Set methods validate their arguments, then either replace a project-wide property or fill
 * one slot of a configuration, creating the configuration on first use. SetConfigurations creates
 * named configurations in advance, and GetPropertiesByConfig and GetAllConfigurationNames read
 * them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5ProjectProperties 
    {
        public AVRStudio5GeneralSettings GeneralSettings { get; private set; }
        public AVRStudio5FileInformation FileInformation { get; private set; }
        public AVRStudio5BuildDependencySettings BuildDependencies { get; private set; }
        public AvrStudio5ProjectLevelToolchainSettings ProjectLevelToolchainSettings { get; private set; }

        /// <summary>
        /// Keyed by configuration name using the dictionary's default case-sensitive string
        /// comparison; values are never null, because only CreateConfiguration adds them.
        /// </summary>
        private Dictionary<string, ConfigBasedProperties> configProperties = null;

        internal AVRStudio5ProjectProperties()
        {
            configProperties = new Dictionary<string, ConfigBasedProperties>(); 
        }

        /// <summary>
        /// Names come back in the dictionary's enumeration order, which is not guaranteed to match
        /// insertion order.
        /// </summary>
        internal IEnumerable<string> GetAllConfigurationNames()
        {
            return configProperties.Keys.AsEnumerable<string>(); 
        }

        /// <summary>
        /// Unlike the setters, this lookup never creates a configuration: an unknown name throws
        /// InvalidOperationException, and a null or empty name throws ArgumentException.
        /// </summary>
        internal ConfigBasedProperties GetPropertiesByConfig(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("configName cannot be null or empty");
            }

            ConfigBasedProperties properties = null;
            if (configProperties.TryGetValue(name, out properties))
            {
                return properties; 
            }

            // Config not found. 
            throw new InvalidOperationException(String.Format("Configuration {0} not found", name));
        }

        internal void SetMemorySettings(string configName, AVRStudio5MemorySettings memorySettings)
        {
            if (memorySettings == null)
            {
                throw new ArgumentNullException("memorySettings");
            }

            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentNullException("configName"); 
            }

            // Replaces any earlier memory settings for this configuration, creating the
            // configuration if the name is new.
            GetPropertiesOrCreate(configName).MemorySettings = memorySettings; 
        }

        internal void SetProjectLevelToolchainSettings(AvrStudio5ProjectLevelToolchainSettings projectLevelToolchainSettings)
        {
            if (projectLevelToolchainSettings == null)
            {
                throw new ArgumentNullException("projectLevelToolchainSettings"); 
            }

            this.ProjectLevelToolchainSettings = projectLevelToolchainSettings;
        }

        /// <summary>
        /// An empty name throws ArgumentException and null options throw ArgumentNullException;
        /// otherwise the configuration's options are replaced.
        /// </summary>
        internal void SetToolchainSettings(string configName , AVRStudio5ToolchainOptions toolChainProperties)
        {
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentException("configName cannot be null or Empty"); 
            }

            if (toolChainProperties == null)
            {
                throw new ArgumentNullException("toolChainSettings");
            }

            GetPropertiesOrCreate(configName).ToolchainSettings = toolChainProperties; 
        }

        internal void SetExternalMakeFileSettings(string configName, AVRStudio5ExternalMakeFileSettings settings)
        {
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentException("configName cannot be null or empty");
            }

            if (settings == null)
            {
                throw new ArgumentException("ExternalMakeFileSettings"); 
            }

            GetPropertiesOrCreate(configName).ExternalMakeFileSettings = settings; 
        }

        /// <summary>
        /// Project-wide setters replace the previous value; a null argument throws
        /// ArgumentException, both here and in SetFileInformation.
        /// </summary>
        internal void SetGeneralSettings(AVRStudio5GeneralSettings generalSettings)
        {
            if (generalSettings == null)
            {
                throw new ArgumentException("GeneralSettings");
            }

            this.GeneralSettings = generalSettings; 
        }

        internal void SetFileInformation(AVRStudio5FileInformation avr5FileInfo)
        {
            if (avr5FileInfo == null)
            {
                throw new ArgumentException("FileInformation");
            }

            this.FileInformation = avr5FileInfo;  
        }

        internal void SetFileLevelToolchainSettings(string configName, AVRStudio5FileLevelSettings avrStudio5FileLevelSettings)
        {
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentException("configName cannot be null or Empty");
            }

            if (avrStudio5FileLevelSettings == null)
            {
                throw new ArgumentNullException("avrStudio5FileLevelSettings");
            }

            GetPropertiesOrCreate(configName).FileLevelSettings = avrStudio5FileLevelSettings;
        }

        /// <summary>
        /// Unlike the other per-configuration setters, this one accepts and stores null settings,
        /// which clears any earlier build events.
        /// </summary>
        internal void SetBuildEventsSettings(string configName, AvrStudio5BuildEventsSettings settings)
        {
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentException("configName cannot be null or empty"); 
            }

            GetPropertiesOrCreate(configName).BuildEventsSettings = settings; 
        }
        
        /// <summary>
        /// Returns the stored entry if there is one; otherwise CreateConfiguration adds a new empty
        /// entry, so the setters can fill a configuration in any order.
        /// </summary>
        private ConfigBasedProperties GetPropertiesOrCreate(string configName)
        {
            ConfigBasedProperties properties = null;
            if (configProperties.TryGetValue(configName, out properties) && properties != null)
            {
                // Configuration exists return it.
                return properties;
            }

            return CreateConfiguration(configName); 
        }

        private ConfigBasedProperties CreateConfiguration(string configName)
        {
            ConfigBasedProperties properties = new ConfigBasedProperties();
            // Dictionary.Add throws ArgumentException on a duplicate key, so creating a
            // configuration name that already exists fails instead of resetting it.
            configProperties.Add(configName,properties);
            return properties; 
        }

        /// <summary>
        /// Each name gets a fresh empty entry; a repeated name, or a name already created by a
        /// setter, throws from CreateConfiguration.
        /// </summary>
        internal void SetConfigurations(IEnumerable<string> configNames)
        {
            foreach (var name in configNames)
            {
                CreateConfiguration(name); 
            }
        }

        internal void SetBuildDependencies(AVRStudio5BuildDependencySettings settings)
        {
            this.BuildDependencies = settings; 
        }

        #region Equality
        /// <summary>
        /// After the null, identity and type checks, two instances count as equal when their
        /// GetHashCode values match, that is, when their project names hash alike.
        /// </summary>
        public override bool Equals(object other)
        {
            if ( other == null)
            {
                return false; 
            }

            if ( this == other)
            {
                return true; 
            }

            if (!(other is AVRStudio5ProjectProperties))
            {
                return false;
            }

            if ( this.GetHashCode() == other.GetHashCode())
            {
                return true;
            }

            return false; 
        }

        /// <summary>
        /// Reads GeneralSettings.ProjectName, so SetGeneralSettings must have run with a non-null
        /// project name before this object is hashed or compared.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GeneralSettings.ProjectName.GetHashCode();
        }
        #endregion
    }
}
