/*
 * Reads an MSBuild property of a DTE project through the Visual Studio solution service, for the
 * active configuration and platform, from either the user file or the project file.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Eldalor.DevStore.Client
{
    internal static class ProjectExtensions
    {
        internal static string GetMsBuildPropertyValue(this EnvDTE.Project project, string propertyName, bool userData)
        {
            // userData chooses the per-user file (PST_USER_FILE) over the project file.
            var storageType = userData ?
                _PersistStorageType.PST_USER_FILE : _PersistStorageType.PST_PROJECT_FILE;

            string value = null;
            var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;

            IVsHierarchy hierarchy;
            // Maps the DTE project, by its unique name, to the IVsHierarchy that exposes build
            // property storage.
            solution.GetProjectOfUniqueName(project.UniqueName, out hierarchy);

            var activeConfigurationName = project.ConfigurationManager.ActiveConfiguration.ConfigurationName;
            var activeConfiguration = project.ConfigurationManager.ActiveConfiguration;
            var activePlatformName = activeConfiguration.PlatformName;

            var buildPropertyStorage = hierarchy as IVsBuildPropertyStorage;
            // The active configuration and platform read above select the configuration-specific
            // value.
            var configurationName = string.Format("{0}|{1}", activeConfigurationName, activePlatformName);
            // With Debug and Any CPU active, the configuration key is "Debug|Any CPU".
            buildPropertyStorage.GetPropertyValue(propertyName, configurationName, (uint)storageType, out value);

            return value;
        }
    }
}
