// Stand-in for the shell automation library (outside code, not served by any registry): the
// development environment of a package, its host and its UI thread and status bar.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using Clide.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.VisualStudio.Shell.Interop;

namespace Clide
{
    public interface IDevEnv
    {
        IServiceLocator ServiceLocator { get; }

        IUIThread UIThread { get; }

        IStatusBar StatusBar { get; }

        /// <summary>Raised once the host is up.</summary>
        event EventHandler Initialized;
    }

    public interface IUIThread
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        void Invoke(Action action);
    }

    public interface IStatusBar
    {
        void ShowMessage(string message);
    }

    /// <summary>The options pages of the environment.</summary>
    public interface IOptionsManager
    {
    }

    /// <summary>The environment of each package, by the package's GUID.</summary>
    public class DevEnv : IDevEnv, IUIThread, IStatusBar, IShellEvents
    {
        private static readonly Dictionary<Guid, DevEnv> environments = new Dictionary<Guid, DevEnv>();
        private readonly Dispatcher dispatcher;

        private DevEnv()
        {
            // Created by the package on the host's UI thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            ServiceLocator = new ComponentLocator(this);
        }

        public static IDevEnv Get(Guid packageId)
        {
            lock (environments)
            {
                DevEnv devEnv;
                if (!environments.TryGetValue(packageId, out devEnv))
                    environments[packageId] = devEnv = new DevEnv();
                return devEnv;
            }
        }

        /// <summary>The services of the host, once <see cref="Host.Initialize"/> gave them.</summary>
        internal IServiceProvider HostServices { get; set; }

        public IServiceLocator ServiceLocator { get; private set; }

        public IUIThread UIThread => this;

        public IStatusBar StatusBar => this;

        public bool IsInitialized { get; private set; }

        public event EventHandler Initialized = (sender, args) => { };

        internal void RaiseInitializedWhenIdle()
        {
            dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                IsInitialized = true;
                Initialized(this, EventArgs.Empty);
            }));
        }

        void IUIThread.Invoke(Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(DispatcherPriority.Send, action);
        }

        void IStatusBar.ShowMessage(string message)
        {
            var statusBar = HostServices?.GetService(typeof(SVsStatusbar)) as IVsStatusbar;
            if (statusBar != null)
                statusBar.SetText(message);
            else
                Trace.TraceInformation(message);
        }
    }

    public static class Host
    {
        /// <summary>
        /// Gives the package's services to the environment of the package (by its GUID), adds the
        /// commands of the loaded assemblies to its menus and raises Initialized when the host is idle.
        /// </summary>
        public static void Initialize(IServiceProvider package)
        {
            var devEnv = (DevEnv)DevEnv.Get(package.GetType().GUID);
            devEnv.HostServices = package;
            Commands.CommandRegistrar.Register(devEnv, package);
            devEnv.RaiseInitializedWhenIdle();
        }
    }
}

namespace Clide.Events
{
    public interface IShellEvents
    {
        bool IsInitialized { get; }

        event EventHandler Initialized;
    }
}

namespace Clide.Decorators
{
    // Imported by the store client, which uses none of its types.
    internal static class NamespaceMarker
    {
    }
}
