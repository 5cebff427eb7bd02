// The project handle: what a project offers to the toolchains, packs and wizards.
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Services
{
    /// <summary>
    /// Each AddFile overload drops the last parameter of the one above it: first overwrite, then
    /// metadata, buildSettings and link. The shortest form takes only source and destination.
    /// </summary>
    public interface IProjectHandle
    {
        void AddFile(string source, string destination, bool link, string buildSettings, string metadata, bool overwrite);
        void AddFile(string source, string destination, bool link, string buildSettings, string metadata);
        void AddFile(string source, string destination, bool link, string buildSettings);
        void AddFile(string source, string destination, bool link);
        void AddFile(string source, string destination);
        void OpenFile(string fileName);
        IEnumerable<string> GetFiles();
        IEnumerable<string> GetAllFiles();
        /// <summary>
        /// GetProperty and GetPropertyUnevaluated each have a form without configName. The
        /// extensions below always pass a configuration explicitly.
        /// </summary>
        string GetProperty(string propertyName, string configName);
        string GetProperty(string propertyName);
        string GetPropertyUnevaluated(string propertyName, string configName);
        string GetPropertyUnevaluated(string propertyName);
        IVsProject3 GetUnderlyingProject();
        IEnumerable<string> GetConfigNames();
        string ProjectFolder { get; }
        string Name { get; }
        string DeviceName { get; }
        string ToolchainName { get; }
        Language Language { get; }
        BuildOutputArtifactType ArtifactType { get; }
        void RemoveFile(string fileName, bool delete);
        void RemoveFile(string fileName);

        /// <summary>
        /// Without a configuration the property is set on the project itself.
        /// </summary>
        void SetProperty(string name, string value, string configuration = null);
        void SetPropertyForAllConfiguration(string name, string value);
        void SetPropertyForCurrentConfiguration(string name, string value);
    }

    public static class ProjectHandleExtensions
    {
        /// <summary>
        /// Reads a configuration's toolchain settings through the project's default C or C++
        /// toolchain package.
        /// </summary>
        public static ProjectToolchainOptions GetToolchainOptions(this IProjectHandle project, string configName)
        {
            IToolchainService toolchainService = ATServiceProvider.ToolchainService;
            // The package is always the default package of the project's toolchain, not one that
            // the project names.
            string packageName = toolchainService.GetPackagesManager(project.ToolchainName).DefaultPackage.Name;
            // The raw ToolchainSettings string of the named configuration is what the toolchain
            // turns into options, together with the device name.
            string settings = project.GetProperty("ToolchainSettings", configName);
            // Only Language.CPP selects the C++ compiler toolchain. Every other Language value
            // falls through to the C compiler toolchain below.
            if (project.Language == Language.CPP)
            {
                return toolchainService.GetCppCompilerToolchain(project.ToolchainName, packageName).CreateProjectToolchainOptions(settings, project.DeviceName);
            }

            return toolchainService.GetCCompilerToolchain(project.ToolchainName, packageName).CreateProjectToolchainOptions(settings, project.DeviceName);
        }

        /// <summary>
        /// Writes the options back as the configuration's toolchain settings.
        /// </summary>
        public static void Commit(this IProjectHandle project, ProjectToolchainOptions options, string configName)
        {
            // This writes to the same ToolchainSettings property that GetToolchainOptions reads. A
            // read, change and Commit round trip therefore depends on options.ToString producing a
            // string that CreateProjectToolchainOptions accepts. A null configName sets the
            // property on the project itself.
            project.SetProperty("ToolchainSettings", options.ToString(), configName);
        }
    }
}
