/*
 * Applies the project properties listed in a config-attribute settings file to the project's
 * configurations, and clears them again when the component is removed. On add, the properties are
 * read from the pack file, which is then copied to disk under the component folder without being
 * registered in the project. On remove, the properties are read back from that copy before it is
 * deleted. Each entry's ConfigName selects the configurations it affects: empty for a single
 * config-less setting, "*" for every configuration, or one name matched without regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.Utilities;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    class ProjectPropertyAction : IComponentAction
    {
        public FileCategory Category
        {
            get { return FileCategory.other; } //This is set to other since there can be sub file in Project properties
        }

        public IEnumerable<string> GetToolchainOptions(IFileInfo fileInfo, string defaultRepoLocation, string subfolder)
        {
            // returning empty as other file dont have any alteration in settings
            return new List<string>();
        }

        public void PerformProjectFileActions(ComponentAction componentAction, ComponentActionSetting settings, IProjectHandle projectHandle, IFileInfo fileInfo, IFileContentHashCalculator fileContentHashCalculator, string subfolder, IOManager ioManager)
        {
            bool fileHandlingOnly = false;

            // Files without the config attribute are ignored.
            if (fileInfo.Attribute != FileAttribute.config.ToString()) return;
            // This must run before the file step: on remove it reads the copy in the project
            // folder, which GenericFileAddRemove deletes afterwards.
            HandleProjectProperties(componentAction, projectHandle, fileInfo, subfolder, ioManager);
            // With file handling only, the copy goes to ProjectFolder\subfolder and is not added
            // to the project, yet it stays on disk so that removal can read the same properties
            // back.
            fileHandlingOnly = true;
            //It may not be required in most cases to hold project properties file in project.
            ComponentActionHelper.GenericFileAddRemove(componentAction, projectHandle, fileInfo, subfolder, ioManager, fileHandlingOnly);            
        }

        private static void HandleProjectProperties(ComponentAction componentAction, IProjectHandle projectHandle, IFileInfo fileInfo, string subfolder, IOManager ioManager)
        {
            if (componentAction == ComponentAction.Add)
            {
                // Each entry pairs a property key (Item1) with its value and target config name
                // (Item2), read here from the pack's own copy of the file.
                var configPropertiesMap = ProjectSettingsFileParser.GetProjectProperties(fileInfo.AbsolutePath);
                foreach (var configProperty in configPropertiesMap)
                {
                    // An empty or null ConfigName sets the property once with an empty config
                    // name, instead of once per configuration.
                    if (string.IsNullOrEmpty(configProperty.Item2.ConfigName))
                    {
                        //add for all config names
                        AppendPropertyValue(projectHandle, configProperty.Item1, configProperty.Item2.Value, string.Empty, true);
                        continue;
                    }

                    var configNames = projectHandle.GetConfigNames();
                    foreach (var configName in configNames)
                    {
                        // With configurations Debug and Release, a ConfigName of "debug" sets only
                        // Debug, while "*" sets both.
                        if (configProperty.Item2.ConfigName == "*" || configProperty.Item2.ConfigName.Equals(configName, StringComparison.OrdinalIgnoreCase))
                        {
                            // add it
                            AppendPropertyValue(projectHandle, configProperty.Item1, configProperty.Item2.Value, configName, true);
                        }
                    }
                }
            }
            else if (componentAction == ComponentAction.Remove)
            {
                // GetFileName returns null only for a null name, and nothing is cleared in that
                // case.
                var filename = Path.GetFileName(fileInfo.Name);
                if (filename == null)
                {
                    return;
                }

                // Reads the copy left in the component folder during add, not the pack file.
                var configPropertiesMap = ProjectSettingsFileParser.GetProjectProperties(Path.Combine(projectHandle.ProjectFolder, subfolder, filename));
                foreach (var configProperty in configPropertiesMap)
                {
                    if (string.IsNullOrEmpty(configProperty.Item2.ConfigName))
                    {
                        //remove for all config
                        ReplacePropertyValue(projectHandle, configProperty.Item1, configProperty.Item2.Value, string.Empty, true);
                        continue;
                    }

                    var configNames = projectHandle.GetConfigNames();
                    foreach (var configName in configNames)
                    {
                        if (configProperty.Item2.ConfigName == "*" || configProperty.Item2.ConfigName.Equals(configName, StringComparison.OrdinalIgnoreCase))
                        {
                            // With remove set to true, the whole property is emptied in that
                            // configuration, not just this entry's value.
                            ReplacePropertyValue(projectHandle, configProperty.Item1, configProperty.Item2.Value, configName, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Within this class it is only called with overwrite true, which writes the value directly
        /// with SetProperty.
        /// </summary>
        private static void AppendPropertyValue(IProjectHandle projectHandle, string key, string value, string configName, bool overwrite = false)
        {
            var finalValue = value;
            if (true == overwrite)
            {
                projectHandle.SetProperty(key, finalValue, configName);
                return;
            }

            string existingValueForKey = projectHandle.GetPropertyUnevaluated(key, configName);
            if (!string.IsNullOrEmpty(existingValueForKey) && !existingValueForKey.Contains(finalValue))
            {
                finalValue = existingValueForKey + Environment.NewLine + value;
            }
        }

        /// <summary>
        /// Callers here pass remove true, which writes an empty string for that configuration.
        /// Otherwise every occurrence of value is cut out of the existing text, so "A;B" without
        /// "B" gives "A;". An empty or missing property is left alone.
        /// </summary>
        private static void ReplacePropertyValue(IProjectHandle projectHandle, string key, string value, string configName, bool remove = false)
        {
            var finalValue = value;
            if (true == remove)
            {
                projectHandle.SetProperty(key, string.Empty, configName);
                return;
            }

            string existingValueForKey = projectHandle.GetPropertyUnevaluated(key, configName);
            if (!string.IsNullOrEmpty(existingValueForKey))
            {
                finalValue = existingValueForKey.Replace(value, string.Empty);
                projectHandle.SetProperty(key, finalValue, configName);
            }
        }

    }
}
