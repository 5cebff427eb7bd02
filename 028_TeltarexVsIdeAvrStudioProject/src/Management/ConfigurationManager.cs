/*
 * Gives access to an AVR project node's configurations through its config provider, either reading
 * the active configuration's properties or applying one change to every configuration.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class ConfigurationManager
    {
        private readonly AvrProjectNode projectNode;
        private AvrConfigProvider configProvider;

        public ConfigurationManager(AvrProjectNode projectNode)
        {
            this.projectNode = projectNode;
        }

        public AvrProjectConfigProperties GetActiveConfigProperties()
        {
            // The active configuration is named by the project's Configuration property, and
            // GetConfig matches that name ignoring case.
            var activeConfigurationName = this.projectNode.GetProjectProperty("Configuration");
            // This reads the node's provider directly, so a provider assigned through the
            // ConfigProvider setter is not used here.
            var activeProjectConfig = this.projectNode.ConfigProvider.GetConfig(activeConfigurationName);
            AvrProjectConfigProperties activeConfigProperties = null;
            // Returns null when no configuration has that name.
            if (activeProjectConfig != null)
            {
                activeConfigProperties = activeProjectConfig.Properties;
            }

            return activeConfigProperties;
        }

        public void ModifyAllConfigurations(Action<AvrProjectConfigProperties> modification)
        {
            foreach (AvrProjectConfig configuration in ConfigProvider.GetProjectConfigurations())
            {
                modification(configuration.Properties);
            }
        }

        public IEnumerable<AvrProjectConfig> ProjectConfigurations
        {
            get { return this.ConfigProvider.GetProjectConfigurations(); }
        }

        public AvrConfigProvider ConfigProvider
        {
            private get
            {
                // Falls back to the project node's provider on first read unless one was assigned
                // through the public setter.
                if (configProvider == null)
                {
                    configProvider = this.projectNode.ConfigProvider;
                }
                return configProvider;
            }
            set { configProvider = value; }
        }
    }
}
