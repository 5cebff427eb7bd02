using System.Collections.Generic;

namespace ObvaFen.Services.Pack
{
    /// <summary>
    /// Service id of the pack service.
    /// </summary>
    public interface SPackService
    {
    }

    /// <summary>
    /// Device packs, the pack repository and the components of each project.
    /// </summary>
    public interface IPackService
    {
        IDeviceManager DeviceManager { get; }

        IPackRepoManager PackRepoManager { get; }

        IProjectComponentManager GetProjectComponentManager(IProjectHandle projectHandle);
    }

    /// <summary>
    /// The devices that the installed packs describe.
    /// </summary>
    public interface IDeviceManager
    {
        IEnumerable<PackDeviceInfo> Devices { get; }

        string GetPackPath(string deviceName);

        IDevicePrerequisiteManager GetPrerequisiteManager(string deviceName);
    }

    /// <summary>
    /// Tells whether the running studio meets a device's prerequisites.
    /// </summary>
    public interface IDevicePrerequisiteManager
    {
        bool IsStudioVersionHonoured { get; }

        string PrerequisiteErrorMessage { get; }
    }

    /// <summary>
    /// The local pack repository.
    /// </summary>
    public interface IPackRepoManager
    {
        string DefaultRepoPath { get; }

        PackInfo GetPack(string packName);
    }

    /// <summary>
    /// Looks up components in the installed packs.
    /// </summary>
    public interface IComponentInfoFinder
    {
    }
}
