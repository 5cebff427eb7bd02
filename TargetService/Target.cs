// Targets: a tool bound to a device on the back end, for debugging (DebugTarget) or programming (ProgrammingTarget).
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Core;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.RunControl;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService
{
    /// <summary>
    /// In Target, DeviceContextId is the launched process's context, so it is null before a launch.
    /// </summary>
    public interface ITarget
    {
        string DeviceContextId { get; }
        ITraceProxy TraceProxy { get; }
    }

    /// <summary>
    /// All proxies share the one channel. Each proxy property creates its proxy on first access and
    /// keeps it for the life of the target.
    /// </summary>
    public class Target : ITarget, ITarget2
    {
        protected readonly Channel channel;
        private ExpressionsProxy expressionsProxy;
        private LineNumbersProxy lineNumbersProxy;
        private StackTraceProxy stackTraceProxy;
        private TraceProxy traceProxy;

        public Target(KnownTool tool, Channel channel)
        {
            Tool = tool;
            this.channel = channel;
        }

        public KnownTool Tool { get; private set; }

        /// <summary>
        /// Returns the same object as Tool.
        /// </summary>
        public KnownTool KnownTool
        {
            get { return Tool; }
        }

        public string ToolName
        {
            get { return Tool.ToolName; }
        }

        public string Name
        {
            get { return Tool.Name; }
        }

        public IDevice Device { get; set; }

        public string DeviceName { get; set; }

        public string Interface { get; set; }

        /// <summary>
        /// The back end's context of the launched process; null until a launch.
        /// </summary>
        public string ProcessesContextid { get; protected set; }

        public string DeviceContextId
        {
            get { return ProcessesContextid; }
        }

        /// <summary>
        /// The back end's context of the target's device: that of the session, else that of the tool.
        /// </summary>
        public IDeviceContext DeviceContext
        {
            // Builds a new proxy on every access. Before a launch it uses the tool's serial number
            // as the context id, and after a launch it uses the process context.
            get { return channel == null ? null : new DeviceContextProxy(channel, ProcessesContextid ?? Tool.ToolSerialNumber); }
        }

        public ExpressionsProxy ExpressionsProxy
        {
            get { return expressionsProxy ?? (expressionsProxy = new ExpressionsProxy(channel)); }
        }

        public LineNumbersProxy LineNumbersProxy
        {
            get { return lineNumbersProxy ?? (lineNumbersProxy = new LineNumbersProxy(channel)); }
        }

        public ITraceProxy TraceProxy
        {
            get { return traceProxy ?? (traceProxy = new TraceProxy(channel)); }
        }

        /// <summary>
        /// Gives an empty list before a launch. The stack proxy is created on the first call that
        /// has a process.
        /// </summary>
        public List<StackTraceInfo> GetCurrentStacks()
        {
            if (ProcessesContextid == null)
                return new List<StackTraceInfo>();
            return (stackTraceProxy ?? (stackTraceProxy = new StackTraceProxy(channel))).GetChildren(ProcessesContextid);
        }

        /// <summary>
        /// Evaluates an expression that may be a number or a symbol of the program.
        /// </summary>
        public ulong EvalExpressionMaybeCode(string expression)
        {
            ulong number;
            // Tried in order: a "0x" hex literal, then a decimal number, then a program
            // expression. "0x1F" gives 31 and "42" gives 42. "-1" and "0xZZ" fail both parses and
            // go to the back end. A null expression throws here.
            string text = expression.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && ulong.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out number))
                return number;
            if (ulong.TryParse(text, out number))
                return number;
            // Created in the process context, which is null before a launch.
            ExpressionInfo info = ExpressionsProxy.Create(ProcessesContextid, text);
            ValueInfo value = info == null ? null : ExpressionsProxy.Evaluate(info.ID);
            // 0 when creation or evaluation fails, so a failure cannot be told apart from a value
            // of 0.
            return value == null ? 0 : value.GetValueAsUlong();
        }
    }

    /// <summary>
    /// Subscribes to run-control events only once a launch or a listener needs them. Events for its
    /// own process are turned into Breaked and Running; every other callback is ignored.
    /// </summary>
    public class DebugTarget : Target, IRunControlListener
    {
        /// <summary>
        /// SDM_Continue checks only for Go; every other value resumes plainly.
        /// </summary>
        public enum ResumeBehaviour
        {
            Resume,
            Go,
            GoBreak,
            BreakDuringLaunch
        }

        /// <summary>
        /// SDM_Step sends stepMode + 1 as the resume mode, so StepInstruction (0) goes out as mode
        /// 1 and StepOut (4) as mode 5. Mode 0 is a plain run.
        /// </summary>
        public enum StepMode
        {
            StepInstruction = 0,
            StepSourceLine = 1,
            StepOverInstruction = 2,
            StepOverSourceLine = 3,
            StepOut = 4,
            StepReverseOverInstruction = 5,
            StepReverseOverSourceLine = 6
        }

        public class TargetHaltedEventArgs : EventArgs
        {
            /// <summary>
            /// Only 32 bits wide. ContextSuspended casts the back end's 64-bit pc into it, keeping
            /// the low 32 bits.
            /// </summary>
            public uint PC { get; set; }
            public string Reason { get; set; }
            public object ContextStateData { get; set; }
        }

        private RegistersProxy registersProxy;
        private MemoryProxy memory;
        private BreakpointsProxy breakpointsProxy;
        private RunControlProxy runControl;
        private SymbolsProxy symbolsProxy;
        private DisassemblyProxy disassemblyProxy;
        /// <summary>
        /// GetDebugHooks hands out this same list, so callers add and remove hooks in place.
        /// </summary>
        private readonly List<PythonScript.OldPythonDebugHooks> debugHooks = new List<PythonScript.OldPythonDebugHooks>();
        /// <summary>
        /// Only ever set to true in this class.
        /// </summary>
        private bool attaching;

        public int debuggedProcessId;
        /// <summary>
        /// Volatile because other threads read it. It is set at a launch, cleared before each
        /// resume command, and set again when that command fails.
        /// </summary>
        public volatile bool targetIsStopped;

        public event EventHandler Breaked;
        public event EventHandler Running;
        /// <summary>
        /// Raised after each successful launch, before the launch's halt is reported.
        /// </summary>
        public event Action ResetBp;

        public DebugTarget(KnownTool tool, Channel channel) : base(tool, channel)
        {
            NextResumeBehaviour = ResumeBehaviour.Resume;
            MemSegments = new List<KeyValuePair<string, string>>();
            SegmentsInLaunchedFile = new List<KeyValuePair<string, string>>();
        }

        public ResumeBehaviour NextResumeBehaviour { get; set; }
        public ulong AddressOfEntryPoint { get; set; }
        /// <summary>
        /// Sent as the extra resume argument when NextResumeBehaviour is Go.
        /// </summary>
        public ulong StopAtAddress { get; set; }
        /// <summary>
        /// True only while LaunchSuspended runs. The finally block clears it even when the launch
        /// throws.
        /// </summary>
        public bool IsLaunching { get; private set; }
        /// <summary>
        /// Set by TerminateDebugSessionAfterLaunch.
        /// </summary>
        public bool TerminateProcessOnReturn { get; set; }
        public List<KeyValuePair<string, string>> MemSegments { get; private set; }
        public List<KeyValuePair<string, string>> SegmentsInLaunchedFile { get; private set; }
        private DebuggerInterface scriptInterface;

        public DebuggerInterface ScriptInterface
        {
            get { return scriptInterface ?? (scriptInterface = new DebuggerInterface(this)); }
        }

        /// <summary>
        /// The launched process; null until a launch.
        /// </summary>
        public ProcessesContext ProcessContext { get; private set; }

        public RegistersProxy RegistersProxy
        {
            get { return registersProxy ?? (registersProxy = new RegistersProxy(channel)); }
        }

        public IMemory Memory
        {
            // The lambda reads ProcessesContextid on each call, so this single proxy follows later
            // launches and terminations instead of keeping the id it first saw.
            get { return memory ?? (memory = new MemoryProxy(channel, () => ProcessesContextid)); }
        }

        public IBreakpoints BreakpointsProxy
        {
            get { return breakpointsProxy ?? (breakpointsProxy = new BreakpointsProxy(channel)); }
        }

        public SymbolsProxy SymbolsProxy
        {
            get { return symbolsProxy ?? (symbolsProxy = new SymbolsProxy(channel)); }
        }

        private ResourcesProxy resourcesProxy;

        public ResourcesProxy ResourcesProxy
        {
            get { return resourcesProxy ?? (resourcesProxy = new ResourcesProxy(channel)); }
        }

        public DisassemblyProxy DisassemblyProxy
        {
            get { return disassemblyProxy ?? (disassemblyProxy = new DisassemblyProxy(channel)); }
        }

        /// <summary>
        /// Listens to the back end's run control events from the first launch or listener on.
        /// </summary>
        private void ListenToRunControl()
        {
            // Adds this target as a listener at most once; the listener is not removed anywhere in
            // this class.
            if (runControl != null)
                return;
            runControl = new RunControlProxy(channel);
            runControl.AddListener(this);
        }

        /// <summary>
        /// Starts a debug session of the file on the target's device; the process stays suspended at its start.
        /// </summary>
        public bool LaunchSuspended(string file, string packDir, bool suspended, bool breakAtMain, out IStatus status, bool attach, bool noProgramming)
        {
            IsLaunching = true;
            try
            {
                object result;
                // Subscribes before the launch command, so suspend events that follow the launch
                // reach this target.
                ListenToRunControl();
                // The device name is DeviceName, else the name of Device, else null. On failure
                // nothing about the target changes.
                if (!new RemoteCall(channel, "Processes").TryCommand(out result, out status, "launch", Tool.ToolSerialNumber, DeviceName ?? (Device == null ? null : Device.Name), file))
                    return false;
                // The launch result must be a string context id; any other type makes this cast
                // throw.
                ProcessesContextid = (string)result;
                ProcessContext = new ProcessesContext(ProcessesContextid, file);
                targetIsStopped = true;
                if (ResetBp != null)
                    ResetBp();
                // The process stops at its start: the listeners registered for the launch hear of it.
                if (suspended && Breaked != null)
                    Breaked(this, new TargetHaltedEventArgs { PC = (uint)RefreshRegisters()["PC"].m_val, Reason = "Launched", ContextStateData = new Dictionary<string, object>() });
                // Suspended launches succeed here. Otherwise the result is that of a plain resume
                // (mode 0, count 0).
                return suspended || Resume(0, 0, out status);
            }
            finally
            {
                IsLaunching = false;
            }
        }

        public void SetIsAttaching()
        {
            attaching = true;
        }

        public bool IsAttaching()
        {
            return attaching;
        }

        /// <summary>
        /// The back end's memory type of an address space; null for one it does not have.
        /// </summary>
        public string GetMemType(string addressSpace)
        {
            // Matching ignores case, and null counts as an empty name. "FLASH" gives "prog",
            // "SRAM" gives "data", and "io" gives null.
            switch ((addressSpace ?? string.Empty).ToLowerInvariant())
            {
                case "prog":
                case "flash":
                case "progmem":
                    return "prog";
                case "data":
                case "sram":
                case "ram":
                    return "data";
                case "eeprom":
                    return "eeprom";
            }
            return null;
        }

        public Dictionary<string, RegistersContext> RefreshRegisters()
        {
            // Gives an empty map before a launch.
            return ProcessesContextid == null ? new Dictionary<string, RegistersContext>() : RegistersProxy.GetRegisters(ProcessesContextid);
        }

        public bool Resume(int mode, int count, out IStatus error)
        {
            // Sends the process context, the mode and the count as the resume arguments.
            return Resume(out error, ProcessesContextid, mode, count);
        }

        /// <summary>
        /// The arguments go to the back end exactly as passed. SDM_Continue adds a fourth one, the
        /// stop address.
        /// </summary>
        private bool Resume(out IStatus error, params object[] args)
        {
            object result;
            targetIsStopped = false;
            bool ok = new RemoteCall(channel, "RunControl").TryCommand(out result, out error, "resume", args);
            if (!ok)
                targetIsStopped = true;
            return ok;
        }

        public bool Suspend(out IStatus error)
        {
            object result;
            // Leaves targetIsStopped as it is.
            return new RemoteCall(channel, "RunControl").TryCommand(out result, out error, "suspend", ProcessesContextid);
        }

        public bool SDM_Step(int stepMode, out IStatus error)
        {
            // Always a single step (count 1).
            return Resume(stepMode + 1, 1, out error);
        }

        public bool SDM_Continue(string message, out IStatus error)
        {
            // NextResumeBehaviour is not reset here, so Go stays in force for later continues
            // until someone changes it.
            if (NextResumeBehaviour != ResumeBehaviour.Go)
                return Resume(0, 0, out error);
            // After the launch the program runs on to its entry point: the back end stops there.
            return Resume(out error, ProcessesContextid, 0, 0, StopAtAddress);
        }

        public void WaitForSDMToProcessEarlierBreaks()
        {
        }

        /// <summary>
        /// Flushes cached expressions first when asked. The command's status is dropped; only
        /// success comes back.
        /// </summary>
        public bool ExecReset(bool resetCache)
        {
            IStatus status;
            object result;
            if (resetCache)
                InvalidateCaches();
            return new RemoteCall(channel, "RunControl").TryCommand(out result, out status, "reset", ProcessesContextid);
        }

        public ulong GetEntryPointAddress()
        {
            // Falls back to "main". The result is 0 when the name cannot be resolved.
            return EvalExpressionMaybeCode(Tool.EntryPointName ?? "main");
        }

        public ulong CalcNumericExpression(string frameId, string expression, int mode)
        {
            // frameId and mode are ignored, so the expression is evaluated in the process context.
            return EvalExpressionMaybeCode(expression);
        }

        public SymbolInfo GetSymbolInfo(string name)
        {
            // Two back-end calls: Find gives an id, then GetContext reads that id's symbol. A
            // missing symbol gives null.
            string id = SymbolsProxy.Find(ProcessesContextid, name);
            return id == null ? null : SymbolsProxy.GetContext(id);
        }

        public List<PythonScript.OldPythonDebugHooks> GetDebugHooks()
        {
            return debugHooks;
        }

        public void FlushProxies()
        {
            ExpressionsProxy.Flush();
        }

        /// <summary>
        /// Only the expressions proxy holds a cache that gets flushed.
        /// </summary>
        public void InvalidateCaches()
        {
            FlushProxies();
        }

        public void TerminateDebugSession()
        {
            object result;
            IStatus status;
            // Sent only when a process exists. Its result is ignored, and the ids below are
            // cleared either way.
            if (ProcessesContextid != null)
                new RemoteCall(channel, "Processes").TryCommand(out result, out status, "terminate", ProcessesContextid);
            ProcessesContextid = null;
            ProcessContext = null;
        }

        public void TerminateDebugSessionAfterLaunch()
        {
            // Only sets the flag.
            TerminateProcessOnReturn = true;
        }

        public void AddBreakedListener(EventHandler handler)
        {
            // Subscribes on the first listener, so halts reach handlers that were added before any
            // launch.
            ListenToRunControl();
            Breaked += handler;
        }

        public void RemoveBreakedListener(EventHandler handler)
        {
            Breaked -= handler;
        }

        public void AddRunningListener(EventHandler handler)
        {
            ListenToRunControl();
            Running += handler;
        }

        public void RemoveRunningListener(EventHandler handler)
        {
            Running -= handler;
        }

        #region IRunControlListener

        public void ContextSuspended(string context, ulong pc, string reason, Dictionary<string, object> parms)
        {
            // Halts of other contexts are dropped.
            if (context != ProcessesContextid)
                return;
            // The debugger marks the target stopped as it handles the halt (it tells a step's halt by the state before).
            Breaked?.Invoke(this, new TargetHaltedEventArgs { PC = (uint)pc, Reason = reason, ContextStateData = parms });
        }

        public void ContextResumed(string context)
        {
            // Resumes of other contexts are dropped.
            if (context == ProcessesContextid)
                Running?.Invoke(this, EventArgs.Empty);
        }

        public void ContextAdded(List<IRunControlContext> contexts)
        {
        }

        public void ContextChanged(List<IRunControlContext> contexts)
        {
        }

        public void ContextRemoved(List<object> contextIds)
        {
        }

        public void ContainerSuspended(string context, string pc, string reason, Dictionary<string, object> parms, List<string> suspendedIds)
        {
        }

        public void ContainerResumed(List<string> contextIds)
        {
        }

        public void ContextException(string context, string msg)
        {
        }

        #endregion
    }

    /// <summary>
    /// What project scripts reach of a debug target.
    /// </summary>
    public class DebuggerInterface
    {
        /// <summary>
        /// Scripts reach the whole DebugTarget through Target.
        /// </summary>
        public DebuggerInterface(DebugTarget target)
        {
            Target = target;
        }

        public DebugTarget Target { get; private set; }
    }

    /// <summary>
    /// A one-off command to a back end service.
    /// </summary>
    internal class RemoteCall : RemoteService
    {
        /// <summary>
        /// Each command builds a new one of these for the named service on the target's channel.
        /// </summary>
        public RemoteCall(Channel channel, string service) : base(channel, service)
        {
        }
    }

    /// <summary>
    /// isExpected comes from CheckDevice's comparison of the read signature with the device's
    /// signature.
    /// </summary>
    public delegate void DeviceIdReadEventHandler(DeviceSignatures deviceSignatures, bool isExpected);

    /// <summary>
    /// The limits and the flag come from IsVoltageWithinDeviceLimits.
    /// </summary>
    public delegate void VoltageReadEventHandler(double voltage, double vccMin, double vccMax, bool vtgIsWithinDeviceLimits);

    public class ProgrammingTarget : Target
    {
        public event DeviceIdReadEventHandler DeviceIdRead;
        public event VoltageReadEventHandler VoltageRead;

        /// <summary>
        /// Accumulates across AddProgrammingProperties calls and goes with each program and
        /// describeFile command.
        /// </summary>
        private readonly Dictionary<string, object> programmingProperties = new Dictionary<string, object>();

        public ProgrammingTarget(KnownTool tool, Channel channel) : base(tool, channel)
        {
        }

        /// <summary>
        /// Every programming command goes to the "Programming" service and shares this result and
        /// status form.
        /// </summary>
        internal bool Call(out object result, out IStatus status, string command, params object[] args)
        {
            return new RemoteCall(channel, "Programming").TryCommand(out result, out status, command, args);
        }

        /// <summary>
        /// A key given again overwrites its earlier value; nothing here removes keys.
        /// </summary>
        public void AddProgrammingProperties(IDictionary<string, object> properties)
        {
            foreach (var kv in properties)
                programmingProperties[kv.Key] = kv.Value;
        }

        public IStatus CheckDevice(string iface, string device, TargetCmdListener listener)
        {
            object result;
            IStatus status;
            // The event fires only when the read succeeds; the status is returned in every case.
            if (Call(out result, out status, "readDeviceId", iface, device))
            {
                var signatures = new DeviceSignatures();
                foreach (var kv in RemoteService.Map(result))
                {
                    DeviceSignatures.SignatureTypes type;
                    // A key that names no SignatureTypes member is skipped.
                    if (Enum.TryParse(kv.Key, out type))
                        signatures[type] = Convert.ToUInt32(kv.Value);
                }
                var expected = Device == null ? 0 : Device.Signature;
                uint read;
                // The result counts as expected when no Signature entry was read, when the
                // expected signature is 0 (which includes having no device), or when the two
                // match. Expected 0x100 with 0x100 read gives true; with 0x200 read it gives
                // false.
                DeviceIdRead?.Invoke(signatures, !signatures.TryGetValue(DeviceSignatures.SignatureTypes.Signature, out read) || expected == 0 || read == expected);
            }
            return status;
        }

        public IStatus Erase(string iface, string device, int mode, string key, TargetCmdListener listener)
        {
            object result;
            IStatus status;
            Call(out result, out status, "erase", iface, device, mode, key);
            return status;
        }

        public bool Program(string memoryType, string iface, string device, string file, bool erase, bool verify, TargetCmdListener listener, out IStatus status)
        {
            object result;
            return Call(out result, out status, "program", memoryType, iface, device, file, erase, verify, programmingProperties);
        }

        public byte GetOscCal(string iface, string device, ulong address, out IStatus status)
        {
            object result;
            // 0 on failure, which cannot be told apart from a read value of 0.
            return Call(out result, out status, "getOscCal", iface, device, address) ? Convert.ToByte(result) : (byte)0;
        }

        public double GetTargetVtg(string iface, string device, out IStatus status)
        {
            object result;
            // 0 on failure. VoltageRead still fires in that case, with 0 checked against the
            // device limits.
            double voltage = Call(out result, out status, "getTargetVtg", iface, device) ? Convert.ToDouble(result) : 0;
            double vccMin, vccMax;
            bool within = IsVoltageWithinDeviceLimits(voltage, device, out vccMin, out vccMax);
            VoltageRead?.Invoke(voltage, vccMin, vccMax, within);
            return voltage;
        }

        public void GetToolProperties(string iface, string device, IDictionary<string, object> properties, out IStatus status)
        {
            object result;
            // Only the key names are sent. Returned entries overwrite or add to the caller's
            // dictionary, and keys missing from the reply keep their old values.
            if (Call(out result, out status, "getToolProperties", iface, device, properties.Keys.ToList()))
                foreach (var kv in RemoteService.Map(result))
                    properties[kv.Key] = kv.Value;
        }

        public void SetToolProperties(string iface, string device, IDictionary<string, object> properties, out IStatus status)
        {
            object result;
            Call(out result, out status, "setToolProperties", iface, device, properties);
        }

        public void SetDebugWireFuse(out IStatus status, bool enable)
        {
            object result;
            Call(out result, out status, "setDebugWireFuse", enable);
        }

        public void ResetVoltageWarnings()
        {
        }

        /// <summary>
        /// Runs the commands of the set one after the other until one fails or the listener cancels.
        /// </summary>
        public IStatus SetupProgrammingSessionAndExecuteCommandSet(TargetCommandSet commandSet)
        {
            // The result when there are no commands, or when the listener cancels before the first
            // command runs.
            IStatus status = new Status(RemoteService.StatusId, StatusSeverity.Information, "No commands");
            // Cancellation is checked before each command, so a running command always completes.
            while (commandSet.HasNextCommand() && !(commandSet.Listener != null && commandSet.Listener.CancelCommandExecution))
            {
                commandSet.ExecuteNextCommand(this, out status);
                if (!status.IsOk())
                    break;
            }
            return status;
        }

        public void GetBinaryContentDescription(out string description, string path)
        {
            object result;
            IStatus status;
            // On failure the description is the status message instead of a description.
            description = Call(out result, out status, "describeFile", path, programmingProperties) ? result as string : status.Message;
        }

        /// <summary>
        /// The operating voltage range of the device over its variants, as its description gives it.
        /// </summary>
        public static bool IsVoltageWithinDeviceLimits(double voltage, string deviceName, out double vccMin, out double vccMax)
        {
            // Both limits stay 0 and the result is true when the service, the name, the device or
            // its variants are missing.
            vccMin = 0;
            vccMax = 0;
            var devices = ATServiceProvider.GetService<SDeviceInfoService, IDeviceInfoService>();
            IDevice device = devices == null || deviceName == null ? null : devices.GetDeviceFromName(deviceName);
            if (device == null || device.Variants == null || device.Variants.Count == 0)
                return true;
            // Takes the widest range over all variants, with both ends inclusive: variants of
            // 1.8–5.5 V and 2.7–5.5 V give 1.8–5.5 V, so 1.8 passes and 5.6 fails.
            vccMin = device.Variants.Min(v => v.VccMin);
            vccMax = device.Variants.Max(v => v.VccMax);
            return voltage >= vccMin && voltage <= vccMax;
        }
    }
}
