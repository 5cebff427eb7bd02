/*
 * Makes the new project's configurations match the imported GCC project. For each GCC
 * configuration it creates one under the converted name, copied from Release, then deletes every
 * project configuration that is not such a converted name. ConfigurationConverter does the
 * matching and logging, while XC8ConfigProvider performs the add and delete on the node's config
 * provider and can be swapped in through the second constructor. ConfigurationConverterHelper
 * holds a naming rule that appends _XC8 and the matching reverse comparison.
 */
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Management;
using System;
using ObvaFen.Services;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
using ConvertAVRtoXC8Wizard.Logger;

namespace ConvertAVRtoXC8Wizard.Converters
{
    public class ConfigurationConverter : XC8Converter
    {
        /// <summary>
        /// Performs the actual add and delete. The constructor rejects null, so it is always set.
        /// </summary>
        private XC8ConfigProvider ConfigProvider;

        /// <summary>
        /// Delegates to the full constructor with a default XC8ConfigProvider.
        /// </summary>
        public ConfigurationConverter(Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject gccProject, IProjectHandle projectHandle, AvrProjectNode projectNode, IImportSummaryLogger eventSource = null) :
            this(gccProject, projectHandle, projectNode, eventSource, new XC8ConfigProvider())
        {
        }

        /// <summary>
        /// Takes an explicit provider and throws ArgumentNullException when it is null.
        /// </summary>
        public ConfigurationConverter(Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject gccProject, IProjectHandle projectHandle, AvrProjectNode projectNode, IImportSummaryLogger eventSource,
            XC8ConfigProvider ConfigProvider) :
        base(gccProject, projectHandle, projectNode, eventSource)
        {
            if (ConfigProvider == null)
            {
                throw new ArgumentNullException("ConfigProvider");
            }
            this.ConfigProvider = ConfigProvider;
        }

        /// <summary>
        /// The project is saved only after both adding and deleting have finished.
        /// </summary>
        public override void Convert()
        {
            AddAndRemoveConfig();
            ProjectNode.SaveProject();
        }

        /// <summary>
        /// Removes configurations not in the imported project and
        /// Creates Configuration present in the imported project 
        /// </summary>
        public void AddAndRemoveConfig()
        {
            // Creating comes first so that 'Release' still exists to be copied; the deletion then skips the added configurations.
            createConfigurationPresentInImportedProject();
            deleteConfigurationsInImportedProject();
        }       

        /// <summary>
        /// True when prjConfigName equals the converted name of any imported configuration. Its
        /// caller checks Configurations for null first.
        /// </summary>
        private bool isConvertedImportedConfig(string prjConfigName)
        {
            foreach (GCCConfiguration configuration in GccObject.Configurations)
            {
                if (ConfigHelper.GetConvertedConfigName(configuration.ConfigName) == prjConfigName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When the imported list is null, nothing is added and only the start and end log lines
        /// are written.
        /// </summary>
        private void createConfigurationPresentInImportedProject()
        {
            writeLog(new LogEntry(LogSeverity.Info, "Start: Create configuration present in imported project"));            
            
            if (GccObject.Configurations != null)
            {
                foreach (GCCConfiguration configuration in GccObject.Configurations)
                {
                    var convertedConfigName = ConfigHelper.GetConvertedConfigName(configuration.ConfigName);
                    
                    ConfigProvider.AddCfgsOfCfgName(ProjectNode, convertedConfigName);
                    writeLog(new LogEntry(LogSeverity.Info, "Added Configuration: " + convertedConfigName));
                }
            }
            writeLog(new LogEntry(LogSeverity.Success, "Completed adding configurations present in imported project"));           
        }
       
        private void deleteConfigurationsInImportedProject()
        {
            writeLog(new LogEntry(LogSeverity.Info, "Start: Deleting configuration not in imported project"));
           
            // The check is on the imported configurations, and the loop removes every
            // configuration the new project has except those converted from them. Nothing is removed when the
            // imported list is null.
            if (GccObject.Configurations != null)
            {
                foreach (var prjConfigName in ProjectHandle.GetConfigNames())
                {
                    if (isConvertedImportedConfig(prjConfigName))
                        continue;
                    ConfigProvider.DeleteCfgsOfCfgName(ProjectNode, prjConfigName);
                    writeLog(new LogEntry(LogSeverity.Warning, "Removed Configuration: " + prjConfigName));
                }
            }
            writeLog(new LogEntry(LogSeverity.Success, "Completed deleting configuration not in imported project"));
        }
    }


    /// <summary>
    /// Both methods do nothing when the node has no ConfigProvider. They are virtual so a subclass
    /// can change what adding or deleting does.
    /// </summary>
    public class XC8ConfigProvider
    {
        public virtual void AddCfgsOfCfgName(AvrProjectNode projectNode, string configName)
        {
            if (projectNode.ConfigProvider != null)
                projectNode.ConfigProvider.AddCfgsOfCfgName(configName, @"Release", 0);
        }
        public virtual void DeleteCfgsOfCfgName(AvrProjectNode projectNode, string configName)
        {
            if (projectNode.ConfigProvider != null)
                projectNode.ConfigProvider.DeleteCfgsOfCfgName(configName);
        }
    }

    public class ConfigurationConverterHelper
    {
        public const string XC8ConfigSuffix = "_XC8";

        /// <summary>
        /// Appends _XC8 to a non-empty name, so Debug becomes Debug_XC8. Null or empty input yields
        /// an empty string.
        /// </summary>
        public string GetConvertedConfigName(string configName)
        {
            var convertedConfigName = string.Empty;
            if (!string.IsNullOrEmpty(configName))
            {
                convertedConfigName = string.Format("{0}{1}", configName, XC8ConfigSuffix);
            }
            return convertedConfigName;
        }

        /// <summary>
        /// Reverses GetConvertedConfigName: Debug_XC8 against Debug is true. A name without the
        /// suffix, or a null or empty name, gives false. The comparison is case-sensitive.
        /// </summary>
        public bool IsConfigNameEquals(string xc8ConfigName, string gccConfigName)
        {
            var isEqual = false;
            if (!string.IsNullOrEmpty(xc8ConfigName) && xc8ConfigName.EndsWith(XC8ConfigSuffix))
            {
                // Cuts exactly the suffix length off the end, so Debug_XC8 leaves Debug.
                var gccPart = xc8ConfigName.Substring(0, xc8ConfigName.Length - XC8ConfigSuffix.Length);
                isEqual = gccPart.Equals(gccConfigName);
            }
            return isEqual;
        }
    }
}
