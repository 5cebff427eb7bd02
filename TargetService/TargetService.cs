// The target service: connects to the debug back end over TCF, lists its tools and keeps the targets made on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using ObvaFen.Services;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Services.BackendService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Core;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;

namespace ObvaFen.Services
{
    /// <summary>
    /// Manages one TCF channel to the debug back end, either at a fixed host and port or at
    /// whichever back end of the backend service is running. Connect retries while the back end may
    /// still be starting. GetTools connects on demand and asks the Tools service for detected
    /// tools. It appends the tools added by hand and announces tools that are new to the list to
    /// the hooks matching their name. Targets made on those tools are registered through AddTarget
    /// and RemoveTarget, and Disconnect clears them. Each of these raises the targets-changed
    /// event. The marker interface declared here only carries a fixed GUID.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1ff088e9-8048-49f6-b3da-4e982765a568")]
    public interface STargetService
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService
{
    public interface ITargetService
    {
        List<KnownTool> GetTools();
        IEnumerable<Target> GetTargets();
        DebugTarget GetCurrentTarget();
        DebugTarget GetLaunchedTarget();
        KnownTool AddNonDetectableTarget(string toolType, string connectionType, string host, string port);
        void AddTargetsChangedEventHandler(TargetsChangedEventHandler handler);
        void RemoveTargetsChangedEventHandler(TargetsChangedEventHandler handler);
    }

    public interface ITargetService2
    {
        ITarget GetLaunchedTarget();
    }

    public class TargetManagerOptions
    {
        public bool HideUnsupportedCombos { get; set; }
        public bool CheckFirmware { get; set; }
        public bool PickAvailDebugger { get; set; }
    }

    public class TargetService : ITargetService, ITargetService2, STargetService
    {
        /// <summary>
        /// Shared by every instance; GetTargetManagerOptions hands out this same object, so a
        /// change made through it affects all services. PickAvailDebugger starts false.
        /// </summary>
        private static readonly TargetManagerOptions options = new TargetManagerOptions { HideUnsupportedCombos = true, CheckFirmware = true };

        private readonly IBackendService backendService;
        private string host;
        private int port;
        private readonly List<Target> targets = new List<Target>();
        /// <summary>
        /// Tools added by hand. Disconnect does not clear them, and every GetTools result ends with
        /// them.
        /// </summary>
        private readonly List<KnownTool> nonDetectable = new List<KnownTool>();
        /// <summary>
        /// Serial numbers from the previous GetTools result; a tool is announced to hooks only when
        /// its serial number is not in this set.
        /// </summary>
        private readonly HashSet<string> listed = new HashSet<string>();
        private Channel channel;
        private event TargetsChangedEventHandler targetsChanged;

        public static Dispatcher MainThreadDispatcher { get; set; }

        public static TargetManagerOptions GetTargetManagerOptions()
        {
            return options;
        }

        /// <summary>
        /// The back end is reached at a fixed host and port.
        /// </summary>
        public TargetService(string host, int port) : this(null)
        {
            // Runs after the chained constructor, so backendService is null and Connect uses these
            // values as given.
            this.host = host;
            this.port = port;
        }

        /// <summary>
        /// The back end is the running one of the backend service, at the host and port it was started or attached on.
        /// </summary>
        public TargetService(IBackendService backendService)
        {
            this.backendService = backendService;
            ConnectTimeout = 10000;
            // Static and set only while null, so the first instance built fixes the dispatcher for
            // all later ones unless one was assigned beforehand.
            if (MainThreadDispatcher == null)
                MainThreadDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// How long a back end that is starting up is waited for, in milliseconds.
        /// </summary>
        public int ConnectTimeout { get; set; }

        public bool IsConnected
        {
            get { return channel != null && channel.IsOpen; }
        }

        public IToolInfoService ToolInfoService { get; set; }

        /// <summary>
        /// Opens the channel to the back end.
        /// </summary>
        public IStatus Connect()
        {
            if (IsConnected)
                return new Status(RemoteService.StatusId, StatusSeverity.Information, "Connected to the back end at " + host + ":" + port);
            if (backendService != null)
            {
                // Only the first running back end is used, and host and port are re-read from it
                // on each connect, so a back end now on another port is followed.
                IBackend backend = backendService.Backends.FirstOrDefault(b => b.IsRunning);
                if (backend == null)
                    return new Status((int)ServiceErrors.Target_StatusCode_NotConnected, StatusSeverity.Error, "No back end is running");
                host = backend.ConnectedHost;
                port = backend.ConnectedPort;
            }
            // Retries every 100 ms until ConnectTimeout passes; the default of 10000 allows about
            // 100 attempts. Only SocketException is retried; any other exception from Channel
            // propagates.
            DateTime until = DateTime.Now.AddMilliseconds(ConnectTimeout);
            while (true)
            {
                try
                {
                    channel = new Channel(host, port);
                    return new Status(RemoteService.StatusId, StatusSeverity.Information, "Connected to the back end at " + host + ":" + port);
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    channel = null;
                    // A back end that was just started may not listen yet.
                    if (DateTime.Now >= until)
                        return new Status((int)ServiceErrors.Target_StatusCode_NotConnected, StatusSeverity.Error,
                            "Unable to connect to the back end at " + host + ":" + port + ": " + ex.Message, ex);
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Raises the changed event even when no channel was open.
        /// </summary>
        public void Disconnect()
        {
            if (channel != null)
                channel.Dispose();
            channel = null;
            targets.Clear();
            OnTargetsChanged();
        }

        public List<KnownTool> GetTools()
        {
            var tools = new List<KnownTool>();
            // A failed connect does not end the call; the result then holds only the hand-added
            // tools.
            if (Connect().IsOk())
            {
                object result;
                IStatus status;
                // When TryCommand returns false, no detected tools are added and its status is not
                // reported.
                if (new RemoteCall(channel, "Tools").TryCommand(out result, out status, "getTools"))
                    tools.AddRange(RemoteService.List(result).Select(RemoteService.Map).Select(p => new KnownTool(channel, p, FindToolInfo(p), this)));
            }
            tools.AddRange(nonDetectable);
            // A tool that comes onto the list is announced to the hooks that match its name.
            lock (listed)
            {
                foreach (KnownTool tool in tools.Where(t => !listed.Contains(t.ToolSerialNumber)))
                    foreach (IToolHook hook in StudioInterface.singleton.GetToolHooks(tool.Name))
                        hook.ToolEvent(tool.ToolSdk, "connected");
                // The set is replaced by the current list, so a tool that drops off one result and
                // reappears in a later one is announced again.
                listed.Clear();
                listed.UnionWith(tools.Select(t => t.ToolSerialNumber));
            }
            return tools;
        }

        private IToolInfo FindToolInfo(Dictionary<string, object> properties)
        {
            // Null when there is no ToolInfoService or no tool info whose Type equals the tool's
            // Type, ignoring case.
            if (ToolInfoService == null)
                return null;
            string type = RemoteService.Get<string>(properties, "Type");
            return ToolInfoService.GetTools().FirstOrDefault(t => string.Equals(t.Type, type, StringComparison.OrdinalIgnoreCase));
        }

        public KnownTool AddNonDetectableTarget(string toolType, string connectionType, string host, string port)
        {
            // Serial is the port alone when host is empty and host:port otherwise; for example,
            // host "lab" with port "4712" gives "lab:4712". PortName is set only when host is
            // empty.
            var properties = new Dictionary<string, object>
            {
                { "Type", toolType }, { "Name", toolType }, { "Connection", connectionType }, { "Host", host }, { "Port", port },
                { "PortName", string.IsNullOrEmpty(host) ? port : null }, { "Serial", string.IsNullOrEmpty(host) ? port : host + ":" + port }
            };
            // Bound to the channel only if one is open at this moment; a tool added while
            // disconnected gets null.
            var tool = new KnownTool(IsConnected ? channel : null, properties, null, this);
            nonDetectable.Add(tool);
            OnTargetsChanged();
            return tool;
        }

        public IEnumerable<Target> GetTargets()
        {
            lock (targets)
                return targets.ToList();
        }

        /// <summary>
        /// The debug target made last.
        /// </summary>
        public DebugTarget GetCurrentTarget()
        {
            lock (targets)
                return targets.OfType<DebugTarget>().LastOrDefault();
        }

        public DebugTarget GetLaunchedTarget()
        {
            // A target counts as launched when its ProcessesContextid is set; the one added last
            // wins.
            lock (targets)
                return targets.OfType<DebugTarget>().LastOrDefault(t => t.ProcessesContextid != null);
        }

        ITarget ITargetService2.GetLaunchedTarget()
        {
            return GetLaunchedTarget();
        }

        internal void AddTarget(Target target)
        {
            lock (targets)
                targets.Add(target);
            // The event is raised after the lock is released, so handlers do not run while targets
            // is locked.
            OnTargetsChanged();
        }

        internal void RemoveTarget(Target target)
        {
            lock (targets)
                targets.Remove(target);
            OnTargetsChanged();
        }

        public void AddTargetsChangedEventHandler(TargetsChangedEventHandler handler)
        {
            targetsChanged += handler;
        }

        public void RemoveTargetsChangedEventHandler(TargetsChangedEventHandler handler)
        {
            targetsChanged -= handler;
        }

        private void OnTargetsChanged()
        {
            targetsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
