// Stand-in for the managed project framework (outside code, not served by any registry):
// project configurations (Debug, Release, ...) kept as conditioned property groups of the project file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public class ProjectConfig : IVsCfg
    {
        private readonly ProjectNode project;
        private readonly string configName;
        private object configurationProperties;

        public ProjectConfig(ProjectNode project, string configuration)
        {
            this.project = project;
            configName = configuration;
        }

        public ProjectNode ProjectMgr
        {
            get { return project; }
        }

        public string ConfigName
        {
            get { return configName; }
        }

        /// <summary>The configuration's condition in the project file.</summary>
        public string Condition
        {
            get { return ConfigProvider.ConfigCondition(configName); }
        }

        public virtual object ConfigurationProperties
        {
            get { return configurationProperties ?? (configurationProperties = new ProjectConfigProperties(this)); }
        }

        public string GetConfigurationProperty(string propertyName, bool resetCache)
        {
            return GetConfigurationProperty(propertyName, resetCache, true);
        }

        /// <summary>The property as the project evaluates for this configuration (or its text as written).</summary>
        public string GetConfigurationProperty(string propertyName, bool resetCache, bool evaluated)
        {
            try
            {
                project.SetConfiguration(configName, resetCache);
                ProjectProperty property = project.BuildProject.GetProperty(propertyName);
                if (property == null)
                {
                    return null;
                }
                return evaluated ? property.EvaluatedValue : property.UnevaluatedValue;
            }
            finally
            {
                project.SetCurrentConfiguration();
            }
        }

        /// <summary>Writes the property into the property group of this configuration, adding the group if there is none.</summary>
        public virtual void SetConfigurationProperty(string propertyName, string propertyValue)
        {
            string condition = Condition;
            ProjectRootElement xml = project.BuildProject.Xml;
            ProjectPropertyGroupElement group = xml.PropertyGroups.FirstOrDefault(g => ConfigProvider.SameCondition(g.Condition, condition));
            if (group == null)
            {
                group = xml.AddPropertyGroup();
                group.Condition = condition;
            }
            ProjectPropertyElement existing = group.Properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                existing.Value = propertyValue ?? string.Empty;
            }
            else
            {
                group.AddProperty(propertyName, propertyValue ?? string.Empty);
            }
            project.BuildProject.ReevaluateIfNecessary();
            project.SetProjectFileDirty(true);
        }

        public virtual int get_CanonicalName(out string name)
        {
            name = configName;
            return VSConstants.S_OK;
        }

        public virtual int get_DisplayName(out string name)
        {
            name = configName;
            return VSConstants.S_OK;
        }

        public virtual int get_IsDebugOnly(out int fDebug)
        {
            fDebug = 0;
            return VSConstants.S_OK;
        }

        public virtual int get_IsReleaseOnly(out int fRelease)
        {
            fRelease = 0;
            return VSConstants.S_OK;
        }

        public virtual int get_BuildableProjectCfg(out IVsBuildableProjectCfg pb)
        {
            // A new buildable configuration is made on every call in this stub, while the
            // framework's ProjectConfig makes one and keeps it.
            pb = new BuildableProjectConfig(this);
            return VSConstants.S_OK;
        }

        public virtual int DebugLaunch(uint grfLaunch)
        {
            // No debugger is launched in this stub, which returns E_NOTIMPL, while the framework's
            // ProjectConfig starts the debugger for the project's output.
            return VSConstants.E_NOTIMPL;
        }
    }

    public interface IProjectConfigProperties
    {
        string OutputPath { get; set; }
    }

    [ComVisible(true)]
    public class ProjectConfigProperties : IProjectConfigProperties
    {
        private readonly ProjectConfig projectConfig;

        public ProjectConfigProperties(ProjectConfig projectConfig)
        {
            this.projectConfig = projectConfig;
        }

        public string OutputPath
        {
            get { return projectConfig.GetConfigurationProperty(ProjectFileConstants.OutputDirectory, true); }
            set { projectConfig.SetConfigurationProperty(ProjectFileConstants.OutputDirectory, value); }
        }
    }

    /// <summary>Builds one configuration of the project.</summary>
    [ComVisible(true)]
    public class BuildableProjectConfig : IVsBuildableProjectCfg
    {
        private readonly ProjectConfig config;

        public BuildableProjectConfig(ProjectConfig config)
        {
            this.config = config;
        }

        public ProjectConfig ProjectConfig
        {
            get { return config; }
        }

        public virtual int StartBuild(IVsOutputWindowPane pane, uint options)
        {
            config.ProjectMgr.SetConfiguration(config.ConfigName);
            bool ok = config.ProjectMgr.Build((options & 1) != 0 ? "Rebuild" : "Build", pane);
            return ok ? VSConstants.S_OK : VSConstants.E_FAIL;
        }

        public virtual int StartClean(IVsOutputWindowPane pane, uint options)
        {
            config.ProjectMgr.SetConfiguration(config.ConfigName);
            return config.ProjectMgr.Build("Clean", pane) ? VSConstants.S_OK : VSConstants.E_FAIL;
        }

        public virtual int StartUpToDateCheck(IVsOutputWindowPane pane, uint options)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int QueryStartBuild(uint options, int[] supported, int[] ready)
        {
            SetFirst(supported, 1);
            SetFirst(ready, config.ProjectMgr.BuildInProgress ? 0 : 1);
            return VSConstants.S_OK;
        }

        public virtual int QueryStartClean(uint options, int[] supported, int[] ready)
        {
            return QueryStartBuild(options, supported, ready);
        }

        public virtual int QueryStartUpToDateCheck(uint options, int[] supported, int[] ready)
        {
            SetFirst(supported, 0);
            SetFirst(ready, 0);
            return VSConstants.S_OK;
        }

        public virtual int QueryStatus(out int done)
        {
            done = config.ProjectMgr.BuildInProgress ? 0 : 1;
            return VSConstants.S_OK;
        }

        public virtual int Stop(int fSync)
        {
            return VSConstants.S_OK;
        }

        public virtual int Wait(uint ms, int fTickWhenMessageQNotEmpty)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int get_ProjectCfg(out IVsProjectCfg ppIVsProjectCfg)
        {
            ppIVsProjectCfg = null;
            // No configuration is handed back in this stub, while the framework's buildable
            // configuration returns its ProjectConfig here.
            return VSConstants.E_NOTIMPL;
        }

        public virtual int AdviseBuildStatusCallback(IVsBuildStatusCallback pIVsBuildStatusCallback, out uint pdwCookie)
        {
            // Callbacks are dropped here and the cookie is always 0, so no build status reaches
            // them, while the framework keeps each callback and notifies it as builds start and
            // end.
            pdwCookie = 0;
            return VSConstants.S_OK;
        }

        public virtual int UnadviseBuildStatusCallback(uint dwCookie)
        {
            return VSConstants.S_OK;
        }

        private static void SetFirst(int[] values, int value)
        {
            if (values != null && values.Length > 0)
            {
                values[0] = value;
            }
        }
    }

    /// <summary>The project's configurations, read from the conditions of its property groups.</summary>
    [ComVisible(true)]
    public class ConfigProvider : IVsCfgProvider2
    {
        private readonly ProjectNode project;
        private readonly Dictionary<string, ProjectConfig> configurationsList = new Dictionary<string, ProjectConfig>(StringComparer.OrdinalIgnoreCase);

        public ConfigProvider(ProjectNode manager)
        {
            project = manager;
        }

        public ProjectNode ProjectMgr
        {
            get { return project; }
        }

        protected virtual ProjectConfig CreateProjectConfiguration(string configName)
        {
            return new ProjectConfig(project, configName);
        }

        /// <summary>The configuration object of the name, made on first use.</summary>
        protected internal virtual ProjectConfig GetProjectConfiguration(string configName)
        {
            ProjectConfig config;
            if (!configurationsList.TryGetValue(configName, out config))
            {
                config = CreateProjectConfiguration(configName);
                configurationsList.Add(configName, config);
            }
            return config;
        }

        internal static string ConfigCondition(string configName)
        {
            return " '$(Configuration)' == '" + configName + "' ";
        }

        internal static bool SameCondition(string a, string b)
        {
            return string.Equals(Normalize(a), Normalize(b), StringComparison.OrdinalIgnoreCase);
        }

        private static string Normalize(string condition)
        {
            return (condition ?? string.Empty).Replace(" ", string.Empty).Replace("\"", "'");
        }

        /// <summary>Names of the configurations that the project file has a property group for.</summary>
        public string[] GetConfigurationNames()
        {
            var names = new List<string>();
            if (project.BuildProject == null)
            {
                return names.ToArray();
            }
            foreach (var condition in project.BuildProject.ConditionedProperties)
            {
                if (string.Equals(condition.Key, ProjectFileConstants.Configuration, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (string name in condition.Value)
                    {
                        if (!names.Contains(name, StringComparer.OrdinalIgnoreCase))
                        {
                            names.Add(name);
                        }
                    }
                }
            }
            return names.ToArray();
        }

        public virtual int GetCfgNames(uint celt, string[] names, uint[] actual)
        {
            return CopyNames(GetConfigurationNames(), names, actual);
        }

        public virtual int GetPlatformNames(uint celt, string[] names, uint[] actual)
        {
            // Platforms are a fixed one-entry list in this stub, while the framework reads the
            // platform names from the project file.
            return CopyNames(new[] { "AnyCPU" }, names, actual);
        }

        public virtual int GetSupportedPlatformNames(uint celt, string[] names, uint[] actual)
        {
            return GetPlatformNames(celt, names, actual);
        }

        private static int CopyNames(string[] source, string[] names, uint[] actual)
        {
            if (names == null)
            {
                if (actual != null && actual.Length > 0)
                {
                    actual[0] = (uint)source.Length;
                }
                return VSConstants.S_OK;
            }
            int count = Math.Min(names.Length, source.Length);
            Array.Copy(source, names, count);
            if (actual != null && actual.Length > 0)
            {
                actual[0] = (uint)count;
            }
            return VSConstants.S_OK;
        }

        public virtual int GetCfgs(uint celt, IVsCfg[] a, uint[] actual, uint[] flags)
        {
            string[] configNames = GetConfigurationNames();
            if (a == null)
            {
                if (actual != null && actual.Length > 0)
                {
                    actual[0] = (uint)configNames.Length;
                }
                return VSConstants.S_OK;
            }
            int count = Math.Min(a.Length, configNames.Length);
            for (int i = 0; i < count; i++)
            {
                a[i] = GetProjectConfiguration(configNames[i]);
            }
            if (actual != null && actual.Length > 0)
            {
                actual[0] = (uint)count;
            }
            return VSConstants.S_OK;
        }

        public virtual int GetCfgOfName(string name, string platName, out IVsCfg cfg)
        {
            cfg = GetConfigurationNames().Contains(name, StringComparer.OrdinalIgnoreCase) ? GetProjectConfiguration(name) : null;
            return cfg == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        /// <summary>Adds a configuration; its property group is a copy of the cloned configuration's group.</summary>
        public virtual int AddCfgsOfCfgName(string name, string cloneName, int fPrivate)
        {
            if (GetConfigurationNames().Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                return VSConstants.S_OK;
            }
            ProjectRootElement xml = project.BuildProject.Xml;
            ProjectPropertyGroupElement newGroup = xml.AddPropertyGroup();
            newGroup.Condition = ConfigCondition(name);
            if (!string.IsNullOrEmpty(cloneName))
            {
                string cloneCondition = ConfigCondition(cloneName);
                foreach (ProjectPropertyGroupElement group in xml.PropertyGroups.Where(g => SameCondition(g.Condition, cloneCondition)).ToList())
                {
                    foreach (ProjectPropertyElement property in group.Properties)
                    {
                        newGroup.AddProperty(property.Name, property.Value);
                    }
                }
            }
            project.BuildProject.ReevaluateIfNecessary();
            return VSConstants.S_OK;
        }

        public virtual int DeleteCfgsOfCfgName(string name)
        {
            ProjectRootElement xml = project.BuildProject.Xml;
            string condition = ConfigCondition(name);
            foreach (ProjectPropertyGroupElement group in xml.PropertyGroups.Where(g => SameCondition(g.Condition, condition)).ToList())
            {
                xml.RemoveChild(group);
            }
            configurationsList.Remove(name);
            project.BuildProject.ReevaluateIfNecessary();
            project.SetProjectFileDirty(true);
            return VSConstants.S_OK;
        }

        public virtual int RenameCfgsOfCfgName(string old, string newName)
        {
            ProjectRootElement xml = project.BuildProject.Xml;
            string condition = ConfigCondition(old);
            foreach (ProjectPropertyGroupElement group in xml.PropertyGroups.Where(g => SameCondition(g.Condition, condition)).ToList())
            {
                group.Condition = ConfigCondition(newName);
            }
            configurationsList.Remove(old);
            project.BuildProject.ReevaluateIfNecessary();
            project.SetProjectFileDirty(true);
            return VSConstants.S_OK;
        }

        public virtual int AddCfgsOfPlatformName(string platformName, string clonePlatformName)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int DeleteCfgsOfPlatformName(string platName)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int GetCfgProviderProperty(int propid, out object var)
        {
            var = null;
            // No provider property is answered in this stub, while the framework's provider
            // reports which configuration edits it supports.
            return VSConstants.E_NOTIMPL;
        }

        public virtual int AdviseCfgProviderEvents(IVsCfgProviderEvents sink, out uint cookie)
        {
            // The sink is not kept here and the cookie is always 0, so no configuration events are
            // raised, while the framework keeps each sink and tells it of added, removed and
            // renamed configurations.
            cookie = 0;
            return VSConstants.S_OK;
        }

        public virtual int UnadviseCfgProviderEvents(uint cookie)
        {
            return VSConstants.S_OK;
        }
    }
}
