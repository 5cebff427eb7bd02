// Tools known to the back end, their settings in a project, and the hooks and helpers around them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Core;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService
{
    public enum OperationMode
    {
        Programming,
        Debugging
    }

    public enum ToolUpgradeStatus
    {
        None = 0,
        UpToDate = 1,
        UpgradeRecommended = 2,
        UpgradeNeeded = 4
    }

    /// <summary>
    /// Error codes of the back end's tool commands.
    /// </summary>
    public enum ToolStatusCode
    {
        ResultFirmwareNotOk = 4100,
        ResultFirmwareNotOk_UpgradeModeActive = 4101
    }

    /// <summary>
    /// A verify found registers that differ from what was written; the mask gives the differing bits of each.
    /// </summary>
    public class RegistersMismatchException : Exception
    {
        /// <summary>
        /// Keyed by register name; the set bits of each mask are the bits that differed.
        /// </summary>
        private readonly Dictionary<string, uint> masks;

        /// <summary>
        /// masks must not be null, because the base message is built from its keys first. Two
        /// registers A and B give "Registers differ: A, B", in dictionary order.
        /// </summary>
        public RegistersMismatchException(Dictionary<string, uint> masks)
            : base("Registers differ: " + string.Join(", ", masks.Keys))
        {
            this.masks = masks;
        }

        public uint GetMismatchMask(string registerName)
        {
            uint mask;
            // An unknown register gives 0, the same as a register with no differing bits.
            return masks.TryGetValue(registerName, out mask) ? mask : 0;
        }
    }

    public delegate void TargetsChangedEventHandler(object sender, EventArgs e);

    public interface IKnownTool
    {
        string Name { get; }
        string ToolName { get; }
        string ToolSerialNumber { get; }
        string Host { get; }
        string Port { get; }
        bool IsConnected { get; }
        bool IsOnUsbList { get; }
        IToolInfo ToolInfo { get; }
        ToolConnectionInfo ToolConnection { get; }
        ToolContext ToolContext { get; }
        ToolSDK ToolSdk { get; }
        bool IsSimulator();
        bool IsSegger();
        string ToolConnectionType();
        bool CheckFirmware(out IStatus status);
        ProgrammingTarget CreateProgrammingTarget();
        void DeleteProgrammingTarget(ProgrammingTarget target);
    }

    /// <summary>
    /// Where a tool is connected: a serial port or a network host and port.
    /// </summary>
    public class ToolConnectionInfo
    {
        public string PortName { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
    }

    /// <summary>
    /// Tool-level commands of the back end.
    /// </summary>
    public class ToolContext
    {
        /// <summary>
        /// Every command goes through the tool's Call, so it carries the tool's serial and fails
        /// the same way when there is no channel.
        /// </summary>
        private readonly KnownTool tool;

        public ToolContext(KnownTool tool)
        {
            this.tool = tool;
        }

        public string GenericStringCommand(string command, out IStatus status)
        {
            object result;
            // Returns null when the call fails or the result is not a string; status carries the
            // reason.
            return tool.Call(out result, out status, "command", command) ? result as string : null;
        }
    }

    /// <summary>
    /// A tool as the back end lists it.
    /// </summary>
    public class KnownTool : IKnownTool
    {
        /// <summary>
        /// May be null, as CustomProgrammingTool passes it. Then Call fails locally and IsConnected
        /// is false.
        /// </summary>
        private readonly Channel channel;
        /// <summary>
        /// The back end's description of the tool. Identity properties read a key from it on every
        /// access, so nothing is cached.
        /// </summary>
        private readonly Dictionary<string, object> properties;
        /// <summary>
        /// Only programming targets are tracked here; debug targets go only to the owner.
        /// </summary>
        private readonly List<ProgrammingTarget> programmingTargets = new List<ProgrammingTarget>();

        /// <summary>
        /// Optional. When null, created targets are not registered anywhere else.
        /// </summary>
        private readonly TargetService owner;

        public KnownTool(Channel channel, Dictionary<string, object> properties, IToolInfo toolInfo, TargetService owner = null)
        {
            this.channel = channel;
            this.owner = owner;
            this.properties = properties;
            ToolInfo = toolInfo;
            // Both helpers keep a back-reference to this tool and route their commands through
            // Call.
            ToolContext = new ToolContext(this);
            ToolSdk = new ToolSDK(this);
        }

        internal bool Call(out object result, out IStatus status, string command, params object[] args)
        {
            // Without a channel, no remote call is made: result is null, status is an error, and
            // the method returns false.
            if (channel == null)
            {
                result = null;
                status = new Status(RemoteService.StatusId, StatusSeverity.Error, "Not connected to the back end");
                return false;
            }
            // The serial is prepended to the arguments, so the back end knows which tool is meant.
            // Call(..., "setDevice", name, iface, opts) sends [serial, name, iface, opts], and a
            // command with no arguments sends [serial].
            return new RemoteCall(channel, "Tools").TryCommand(out result, out status, command, new object[] { ToolSerialNumber }.Concat(args).ToArray());
        }

        public Channel GetChannel()
        {
            return channel;
        }

        public string ToolName
        {
            get { return RemoteService.Get<string>(properties, "Name"); }
        }

        public string Name
        {
            get { return ToolName; }
        }

        public string ToolIdentifier
        {
            get { return RemoteService.Get<string>(properties, "Type"); }
        }

        public string ToolSerialNumber
        {
            get { return RemoteService.Get<string>(properties, "Serial"); }
        }

        public string Host
        {
            get { return RemoteService.Get<string>(properties, "Host"); }
        }

        public string Port
        {
            get { return RemoteService.Get<string>(properties, "Port"); }
        }

        public bool IsConnected
        {
            get { return channel != null && channel.IsOpen; }
        }

        public bool IsOnUsbList
        {
            get { return RemoteService.Get<bool>(properties, "Usb"); }
        }

        public string EntryPointName { get; set; }

        public IToolInfo ToolInfo { get; private set; }

        public ToolContext ToolContext { get; private set; }

        public ToolSDK ToolSdk { get; private set; }

        public ToolConnectionInfo ToolConnection
        {
            // A new object on every read; changing it does not affect the tool's properties.
            get { return new ToolConnectionInfo { PortName = RemoteService.Get<string>(properties, "PortName"), Host = Host, Port = Port }; }
        }

        public string ToolConnectionType()
        {
            return RemoteService.Get<string>(properties, "Connection");
        }

        public bool IsSimulator()
        {
            // Case-insensitive suffix test on the identifier; a null identifier gives false.
            return (ToolIdentifier ?? string.Empty).EndsWith(".simulator", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSegger()
        {
            // Case-insensitive substring test on the name; a null name counts as empty and gives
            // false.
            return (ToolName ?? string.Empty).IndexOf("J-Link", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public DebugTarget CreateDebugTarget()
        {
            var target = new DebugTarget(this, channel);
            // Unlike programming targets, it is not added to programmingTargets.
            owner?.AddTarget(target);
            return target;
        }

        public ProgrammingTarget CreateProgrammingTarget()
        {
            var target = new ProgrammingTarget(this, channel);
            // Tracked both locally and, if there is an owner, by the owner;
            // DeleteProgrammingTarget undoes both.
            programmingTargets.Add(target);
            owner?.AddTarget(target);
            return target;
        }

        public void DeleteProgrammingTarget(ProgrammingTarget target)
        {
            programmingTargets.Remove(target);
            owner?.RemoveTarget(target);
        }

        public bool CheckFirmware(out IStatus status)
        {
            object result;
            // True only when the call succeeds and its result converts to true. A failed call
            // gives false, and status explains why.
            return Call(out result, out status, "checkFirmware") && Convert.ToBoolean(result);
        }

        public void StartUpgrade(out IStatus status, bool bootMode, object progress)
        {
            object result;
            // The result is ignored, so the caller learns the outcome only through status.
            Call(out result, out status, "upgrade", bootMode);
        }

        public bool RunToolSelfTest(out string details, out IStatus status)
        {
            object result;
            bool ok = Call(out result, out status, "selfTest");
            // details is the back end's string result; if there is none, it is the status message,
            // so a failure yields the error text.
            details = result as string ?? status.Message;
            return ok;
        }

        public void GetToolPropertiesNoSetDevice(IDictionary<string, object> propertyValues, out IStatus status)
        {
            object result;
            // Sends the requested key names as a list and writes each returned key into the same
            // dictionary. Keys missing from the reply keep their incoming values, and a failed
            // call leaves the dictionary unchanged.
            if (Call(out result, out status, "getProperties", propertyValues.Keys.ToList()))
                foreach (var kv in RemoteService.Map(result))
                    propertyValues[kv.Key] = kv.Value;
        }

        public bool CreateDeviceObject(out IStatus status, string deviceName, string iface, IDictionary<string, object> options)
        {
            object result;
            return Call(out result, out status, "setDevice", deviceName, iface, options);
        }

        public List<Dictionary<string, object>> DetectDevices(string iface, out IStatus status)
        {
            object result;
            // Returns an empty list instead of null when the call fails.
            return Call(out result, out status, "detectDevices", iface)
                ? RemoteService.List(result).Select(RemoteService.Map).ToList()
                : new List<Dictionary<string, object>>();
        }

        public void DeleteDebugTarget(DebugTarget target)
        {
            // The session is terminated before the target is unregistered from the owner.
            target.TerminateDebugSession();
            owner?.RemoveTarget(target);
        }

        /// <summary>
        /// Sets the device and the session options of the tool for the next launch.
        /// </summary>
        public bool RegisterDevice(string deviceName, string iface, Dictionary<string, object> options, Dictionary<string, object> debugOptions, object projectInfo)
        {
            IStatus status;
            // Builds a new dictionary, so neither input is changed. A debug option wins on a
            // shared key: options {A=1} with debug options {A=2} send A=2.
            var all = new Dictionary<string, object>(options ?? new Dictionary<string, object>());
            if (debugOptions != null)
                foreach (var kv in debugOptions)
                    all[kv.Key] = kv.Value;
            return CreateDeviceObject(out status, deviceName, iface, all);
        }

        public ToolInstanceInfo GetDefaultSettings()
        {
            // Type, name and serial come from this tool; no device is recorded.
            return ToolInstanceInfo.CreateDefaultToolInstance(this, null);
        }

        public void SetSavedTargetAttributes(DebugTarget target, string attributes)
        {
            target.Interface = attributes;
        }

        public bool ShowToolSpecificSettingsDialog()
        {
            return false;
        }

        public void SetStimuliFile(string file)
        {
            object result;
            IStatus status;
            // Result and status are discarded, so a failure goes unreported.
            Call(out result, out status, "setStimuliFile", file);
        }

        public override string ToString()
        {
            // Shows as "Name (serial)"; a null part appears as empty text.
            return ToolName + " (" + ToolSerialNumber + ")";
        }
    }

    /// <summary>
    /// A programming tool that is a command line run by the IDE.
    /// </summary>
    public class CustomProgrammingTool : KnownTool
    {
        public class CustomToolProps
        {
            public string Command { get; set; }
            /// <summary>
            /// Milliseconds, because ProgramWithCustomTool passes it to Process.WaitForExit.
            /// </summary>
            public int Timeout { get; set; }
        }

        /// <summary>
        /// Built without a channel, so each back-end command fails locally. The serial is unset.
        /// </summary>
        public CustomProgrammingTool()
            : base(null, new Dictionary<string, object> { { "Name", "Custom Programming Tool" }, { "Type", "com.teltarex.avrdbg.tool.custom" } }, null)
        {
        }

        public static CustomToolProps GetCustomProgrammingToolPropertiesFromProject(Func<string, string> getProjectProperty)
        {
            int timeout;
            return new CustomToolProps
            {
                Command = getProjectProperty("custom_programming_tool_command") ?? string.Empty,
                Timeout = int.TryParse(getProjectProperty("custom_programming_tool_timeout"), out timeout) ? timeout : 30000
            };
        }

        /// <summary>
        /// Runs the command through the command shell and waits for it up to the timeout.
        /// </summary>
        public static IStatus ProgramWithCustomTool(string command, int timeout)
        {
            // A blank command returns an error without starting a process.
            if (string.IsNullOrWhiteSpace(command))
                return new Status(RemoteService.StatusId, StatusSeverity.Error, "No custom programming command");
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // On Windows, the command follows "/c " unchanged. Elsewhere it is wrapped in single
            // quotes, with each single quote written as '\''. For example, echo 'x' becomes 'echo
            // '\''x'\'''.
            var info = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", (windows ? "/c " : "-c ") + (windows ? command : "'" + command.Replace("'", "'\\''") + "'"))
            {
                // Shell execution is off so the interpreter starts directly, and no console window
                // is shown.
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                // WaitForExit takes milliseconds; a timeout of -1 waits without limit.
                if (!process.WaitForExit(timeout))
                {
                    process.Kill();
                    return new Status(RemoteService.StatusId, StatusSeverity.Error, "Custom programming command timed out: " + command);
                }
                // Exit code 0 gives an Information status; any other code gives an Error that
                // includes the code.
                return process.ExitCode == 0
                    ? new Status(RemoteService.StatusId, StatusSeverity.Information, "Custom programming command done: " + command)
                    : new Status(RemoteService.StatusId, StatusSeverity.Error, "Custom programming command failed with code " + process.ExitCode + ": " + command);
            }
        }
    }

    /// <summary>
    /// A thin view over a KnownTool. Name tests are case-insensitive substring checks on ToolName,
    /// where a null name gives false. Remote queries go through Call on each use, with nothing
    /// cached.
    /// </summary>
    public class ToolSDK
    {
        private readonly KnownTool tool;

        public ToolSDK(KnownTool tool)
        {
            this.tool = tool;
        }

        public string ToolName
        {
            get { return tool.ToolName; }
        }

        public string ToolSerialNumber
        {
            get { return tool.ToolSerialNumber; }
        }

        public bool IsPicKit4()
        {
            return (tool.ToolName ?? string.Empty).IndexOf("PICkit 4", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool IsSnap()
        {
            return (tool.ToolName ?? string.Empty).IndexOf("Snap", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool IsEdbgOrPKoB()
        {
            string name = tool.ToolName ?? string.Empty;
            return name.IndexOf("EDBG", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("PKOB", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool IsExternalTargetConnectedToEdbg
        {
            get
            {
                object result;
                IStatus status;
                // False both when the call fails and when the back end reports false.
                return tool.Call(out result, out status, "isExternalTargetConnected") && Convert.ToBoolean(result);
            }
        }

        public bool GetSingleDevice(out string deviceName)
        {
            object result;
            IStatus status;
            // The name is null when the call fails or the result is not a string; the return value
            // reflects that.
            deviceName = tool.Call(out result, out status, "getSingleDevice") ? result as string : null;
            return deviceName != null;
        }

        public string ExternalTargetFamilyNameEDBG
        {
            get
            {
                object result;
                IStatus status;
                // Each read makes a remote call; it returns null on failure.
                return tool.Call(out result, out status, "getExternalTargetFamily") ? result as string : null;
            }
        }

        public bool SupportsInterface(string iface)
        {
            // Without ToolInfo, any interface is accepted. Otherwise names match
            // case-insensitively across both interface lists, so "jtag" matches "JTAG".
            return tool.ToolInfo == null || tool.ToolInfo.ProgrammingInterfaces.Concat(tool.ToolInfo.DebuggingInterfaces)
                .Any(i => string.Equals(i.Name, iface, StringComparison.OrdinalIgnoreCase));
        }

        public bool ConnectWithStatus(out IStatus status)
        {
            object result;
            return tool.Call(out result, out status, "connect");
        }

        public void Disconnect()
        {
            object result;
            IStatus status;
            // A failed disconnect is ignored.
            tool.Call(out result, out status, "disconnect");
        }

        public KitModeProperties GetKitModeProperties()
        {
            // Returns a new object on each call, and its constructor queries the back end each
            // time.
            return new KitModeProperties(tool);
        }

        public CommModeProperties GetCommModeProperties()
        {
            return new CommModeProperties(tool);
        }
    }

    public class KitModeProperties
    {
        public enum KitMode
        {
            Unknown,
            Debugger,
            MassStorage,
            DataGateway
        }

        private readonly KnownTool tool;

        public KitModeProperties(KnownTool tool)
        {
            this.tool = tool;
            object result;
            IStatus status;
            // A failed call yields an empty map, so Valid is false and the other properties take
            // the defaults of RemoteService.Get.
            var modes = tool.Call(out result, out status, "getKitModes") ? RemoteService.Map(result) : new Dictionary<string, object>();
            // Valid means the reply had at least one entry, not that these particular keys were
            // present.
            Valid = modes.Count > 0;
            ProdUri = RemoteService.Get<string>(modes, "ProdUri");
            MBedKitUri = RemoteService.Get<string>(modes, "MBedKitUri");
            CanSwitchMode = RemoteService.Get<bool>(modes, "CanSwitchMode");
        }

        public bool Valid { get; private set; }

        public string ProdUri { get; private set; }

        public string MBedKitUri { get; private set; }

        public bool CanSwitchMode { get; private set; }

        public bool SwitchMode(KitMode mode, bool persist, out IStatus status)
        {
            object result;
            // Sends the enum name, so KitMode.MassStorage goes out as "MassStorage".
            return tool.Call(out result, out status, "setKitMode", mode.ToString(), persist);
        }
    }

    public class CommModeProperties
    {
        public enum CommMode
        {
            Unknown,
            Avr,
            Pic
        }

        private readonly KnownTool tool;

        public CommModeProperties(KnownTool tool)
        {
            this.tool = tool;
            object result;
            IStatus status;
            // Same rule as KitModeProperties: a failed call leaves Valid false.
            var modes = tool.Call(out result, out status, "getCommModes") ? RemoteService.Map(result) : new Dictionary<string, object>();
            Valid = modes.Count > 0;
            ProdUri = RemoteService.Get<string>(modes, "ProdUri");
        }

        public bool Valid { get; private set; }

        public string ProdUri { get; private set; }

        public bool SwitchMode(CommMode mode, out IStatus status)
        {
            object result;
            // Sends the enum name, so CommMode.Avr goes out as "Avr".
            return tool.Call(out result, out status, "setCommMode", mode.ToString());
        }
    }

    /// <summary>
    /// A hook on tool events and on the tool's context menu.
    /// </summary>
    public interface IToolHook
    {
        void ToolEvent(ToolSDK t, string theEvent);
        void ToolMenuShowing(ToolSDK t, ContextMenuStrip menu);
    }

    public class StudioInterface
    {
        public static readonly StudioInterface singleton = new StudioInterface();

        /// <summary>
        /// Pairs of pattern and hook in registration order; duplicates are kept.
        /// </summary>
        private readonly List<KeyValuePair<Regex, IToolHook>> hooks = new List<KeyValuePair<Regex, IToolHook>>();

        public void RegisterToolConnectHandler(string toolNamePattern, IToolHook hook)
        {
            // new Regex throws ArgumentException on an invalid pattern at registration time.
            // Patterns are unanchored, so "Kit" matches "Starter Kit 2".
            hooks.Add(new KeyValuePair<Regex, IToolHook>(new Regex(toolNamePattern), hook));
        }

        /// <summary>
        /// The hooks whose pattern matches the tool's name.
        /// </summary>
        public List<IToolHook> GetToolHooks(string toolName)
        {
            // Returns hooks in registration order, and a hook registered twice is returned twice.
            // Regex.IsMatch throws on a null toolName.
            return hooks.Where(h => h.Key.IsMatch(toolName)).Select(h => h.Value).ToList();
        }
    }

    /// <summary>
    /// Watches the tool list of the back end.
    /// </summary>
    public class TargetTracker
    {
        public static readonly TargetTracker Instance = new TargetTracker();

        /// <summary>
        /// A plain flag with no count: one unpause clears any number of earlier pauses.
        /// </summary>
        public bool IsUsbToolListChangePollPaused { get; private set; }

        public void PauseUsbToolListChangePoll()
        {
            IsUsbToolListChangePollPaused = true;
        }

        public void UnPauseUsbToolListChangePoll()
        {
            IsUsbToolListChangePollPaused = false;
        }

        public static string GetIfaceClockParamName(IProgDbgInterface iface, bool programming)
        {
            // A null interface maps to a null name, which yields no key.
            return GetIfaceClockParamName(iface == null ? null : iface.Name, programming);
        }

        /// <summary>
        /// The first letter is uppercased and the rest lowercased. "ISP" for programming gives
        /// "IspProgClock", and "JTAG" gives a "Jtag…" key.
        /// </summary>
        public static string GetIfaceClockParamName(string iface, bool programming)
        {
            string name = (iface ?? string.Empty).ToLowerInvariant();
            // This interface has no clock key; callers treat a null key as "no clock".
            if (name == "debugwire")
                return null;
            // A null or empty name gives null before name[0] could be indexed.
            if (name.Length == 0)
                return null;
            // The clock property of an interface, e.g. JtagDbgClock.
            return char.ToUpperInvariant(name[0]) + name.Substring(1) + (programming ? "ProgClock" : "DbgClock");
        }
    }

    /// <summary>
    /// A snapshot of the IRegister taken at construction; later changes to the register are not
    /// reflected.
    /// </summary>
    public class TargetRegister
    {
        public TargetRegister(IRegister register, string addressSpace)
        {
            Name = register.Name;
            Text = register.Text;
            Address = register.Address;
            Size = register.Size;
            Mask = register.Mask;
            ReadWrite = register.ReadWrite;
            AddressSpace = addressSpace;
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public uint Address { get; set; }
        public uint Size { get; set; }
        public uint Mask { get; set; }
        public EnumReadWrite ReadWrite { get; set; }
        public string AddressSpace { get; set; }
        /// <summary>
        /// Stays null until Value is assigned; once set, it cannot be cleared.
        /// </summary>
        private uint? value;

        public bool HasValue
        {
            get { return value.HasValue; }
        }

        /// <summary>
        /// Reads 0 when unset, so use HasValue to tell an unset register from a real 0.
        /// </summary>
        public uint Value
        {
            get { return value ?? 0; }
            set { this.value = value; }
        }
    }

    public class MemoryOperation
    {
        public string MemoryName { get; set; }
        public bool Program { get; set; }
        public bool Verify { get; set; }
    }

    /// <summary>
    /// Debug hooks that project scripts register on a target.
    /// </summary>
    public static class PythonScript
    {
        /// <summary>
        /// Static fields, shared by every caller in the process.
        /// </summary>
        public static EnvDTE.DTE dte;
        public static bool nextLaunchIsAnAttach;

        public class OldPythonDebugHooks
        {
            private readonly DebugTarget target;

            public OldPythonDebugHooks(DebugTarget target, string hooksPath)
            {
                this.target = target;
                HooksPath = hooksPath;
                // Each new instance joins the target's hook list in its constructor and stays
                // there until Deregister.
                target.GetDebugHooks().Add(this);
            }

            public string HooksPath { get; private set; }

            public void Deregister()
            {
                target.GetDebugHooks().Remove(this);
            }

            public bool HasProcessedBreakpoint(ulong address, string breakpointId)
            {
                // Reports that no breakpoint was handled, while ShouldProcessBreakpoint below
                // accepts every one.
                return false;
            }

            public bool ShouldProcessBreakpoint(ulong address, string breakpointId)
            {
                return true;
            }

            public string OnEvalExpr(string expression)
            {
                // Returns the expression unchanged.
                return expression;
            }

            public void OnHalt(ulong pc, string reason)
            {
            }

            public void OnResume()
            {
            }
        }
    }

    /// <summary>
    /// A project's properties as the compiler toolchain sees them.
    /// </summary>
    public interface IProjectInfo
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.ITDExtensions
{
    public static class TargetExtensions
    {
        public static bool IsSimulator(this Target target)
        {
            // A null target or a null tool gives false; otherwise the tool's own simulator test
            // decides.
            return target != null && target.Tool != null && target.Tool.IsSimulator();
        }
    }
}
