// The software framework services: device series and the installed framework versions.
using System;
using System.Collections.Generic;

namespace ObvaFen.Services
{
    public interface SAsfService
    {
    }

    public interface IAsfService
    {
        IEnumerable<string> GetDevicesInSeries(EnvDTE.Project project, string deviceSeries);
    }

    public interface IAsfVersionInfoService
    {
        IAsfVersionInfoSelectorControl GetVersionSelectorControl();
        IEnumerable<IAsfVersionInfo> GetInstalledAsfVersions();
    }

    public interface IAsfVersionInfo
    {
        string VersionText { get; }
    }

    /// <summary>
    /// The framework version selector of a project's settings page.
    /// </summary>
    public interface IAsfVersionInfoSelectorControl
    {
        event EventHandler<EventArgs> VersionChanged;
        void Load(IProjectHandle project);
        void Save(IProjectHandle project);
        void SelectVersionInProject(IProjectHandle project);
    }
}
