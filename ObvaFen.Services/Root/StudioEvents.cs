// The studio events: project creation, device changes, upgrades and debug actions.
using System;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    /// <summary>
    /// This member-less interface is only a Guid key for the events service.
    /// </summary>
    [Guid("81405b17-81a5-4a99-9516-f558944c6d77")]
    public interface SStudioEventsService
    {
    }

    /// <summary>
    /// These events carry the EventArgs classes defined below; DebugActionChanged reports a
    /// DebugAction value.
    /// </summary>
    public interface IStudioEventsService
    {
        event EventHandler<DeviceChangedEventArgs> DeviceChangedInProject;
        event EventHandler<ProjectCreatedEventArgs> OnProjectCreated;
        event EventHandler<LaunchErrorEventArgs> OnLaunchError;
        event EventHandler<DebugEventArgs> DebugActionChanged;
    }

    /// <summary>
    /// A project listener that the project system finds among the exports of the component
    /// model; each notification does nothing unless the listener overrides it.
    /// </summary>
    public abstract class ATProjectListener
    {
        /// <summary>
        /// Every hook is an empty virtual, so a listener overrides only the notifications it needs,
        /// and calling base does nothing.
        /// </summary>
        public virtual void OnProjectCreated(ProjectCreatedEventArgs args)
        {
        }

        public virtual void OnDeviceChanged(DeviceChangedEventArgs args)
        {
        }

        public virtual void OnBeforeProjectUpgrade(ProjectUpgradeEventArgs args)
        {
        }

        public virtual void OnAfterProjectUpgrade(ProjectUpgradeEventArgs args)
        {
        }

        public virtual void OnBeforeComponentChanged(ComponentChangedEventArgs args)
        {
        }

        public virtual void OnAfterComponentChanged(ComponentChangedEventArgs args)
        {
        }
    }

    /// <summary>
    /// The constructor sets all values, and the setters are private, so handlers receive read-only
    /// data.
    /// </summary>
    public class ProjectCreatedEventArgs : EventArgs
    {
        public ProjectCreatedEventArgs(string deviceName, IProjectHandle projectHandle, string architecture)
        {
            DeviceName = deviceName;
            ProjectHandle = projectHandle;
            Architecture = architecture;
        }

        public string DeviceName { get; private set; }
        public IProjectHandle ProjectHandle { get; private set; }
        public string Architecture { get; private set; }
    }

    public class DeviceChangedEventArgs : EventArgs
    {
        public DeviceChangedEventArgs(string oldDevice, string newDevice, IProjectHandle projectHandle)
        {
            OldDevice = oldDevice;
            NewDevice = newDevice;
            ProjectHandle = projectHandle;
        }

        public string OldDevice { get; private set; }
        public string NewDevice { get; private set; }
        public IProjectHandle ProjectHandle { get; private set; }
    }

    public class ProjectUpgradeEventArgs : EventArgs
    {
        public ProjectUpgradeEventArgs(string oldVersion, string newVersion, IProjectHandle project, bool continueOnFailure)
        {
            OldVersion = oldVersion;
            NewVersion = newVersion;
            Project = project;
            ContinueOnFailure = continueOnFailure;
        }

        public string OldVersion { get; private set; }
        public string NewVersion { get; private set; }
        public IProjectHandle Project { get; private set; }
        /// <summary>
        /// This is the only property here with a public setter, so a listener given these args can
        /// change it after construction.
        /// </summary>
        public bool ContinueOnFailure { get; set; }
    }

    public class ComponentChangedEventArgs : EventArgs
    {
        public ComponentChangedEventArgs(IProjectHandle projectHandle)
        {
            ProjectHandle = projectHandle;
        }

        public IProjectHandle ProjectHandle { get; private set; }
    }

    /// <summary>
    /// This class has no members, so a launch error carries no detail beyond the sender.
    /// </summary>
    public class LaunchErrorEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The members are numbered 0 to 4 in declaration order, from Attaching to Terminated.
    /// </summary>
    public enum DebugAction
    {
        Attaching,
        Started,
        Stop,
        Terminating,
        Terminated
    }

    public class DebugEventArgs : EventArgs
    {
        /// <summary>
        /// The message is stored next to the action, and neither can change after construction.
        /// </summary>
        public DebugEventArgs(string message, DebugAction debugAction)
        {
            Message = message;
            DebugAction = debugAction;
        }

        public string Message { get; private set; }
        public DebugAction DebugAction { get; private set; }
    }
}
