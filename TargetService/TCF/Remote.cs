// Client proxies of the back end's TCF services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Core;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.RunControl;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote
{
    /// <summary>
    /// One service of the back end, reached over the channel.
    /// </summary>
    public abstract class RemoteService
    {
        /// <summary>
        /// Status code used for successful commands and for failures whose error report had no
        /// code.
        /// </summary>
        public const int StatusId = 20000;
        /// <summary>
        /// Shared with subclasses so that a proxy can build another proxy on the same connection,
        /// as Compute does for symbols.
        /// </summary>
        protected readonly Channel channel;
        private readonly string name;

        protected RemoteService(Channel channel, string name)
        {
            this.channel = channel;
            this.name = name;
        }

        /// <summary>
        /// Failures surface as TcfException from the channel: an error reply, an unknown command, a
        /// timeout or a closed channel.
        /// </summary>
        public object Command(string command, params object[] args)
        {
            return channel.SendCommand(name, command, args);
        }

        /// <summary>
        /// Runs a command; a failure comes back as an error status.
        /// </summary>
        public bool TryCommand(out object result, out IStatus status, string command, params object[] args)
        {
            // Only TcfException is converted into a status; any other exception passes to the
            // caller.
            try
            {
                result = Command(command, args);
                // Success still yields a status, of Information severity, naming the service and
                // command, e.g. Memory.get.
                status = new Status(StatusId, StatusSeverity.Information, name + "." + command);
                return true;
            }
            catch (TcfException ex)
            {
                result = null;
                // A non-zero back end code is kept: Code 5 gives status code 5, and no code gives
                // 20000.
                status = new Status(ex.Code != 0 ? ex.Code : StatusId, StatusSeverity.Error, ex.Message, ex);
                return false;
            }
        }

        internal static Dictionary<string, object> Map(object value)
        {
            // Anything that is not a JSON object becomes an empty map, so Get on it returns
            // defaults instead of throwing.
            return value as Dictionary<string, object> ?? new Dictionary<string, object>();
        }

        internal static IEnumerable<object> List(object value)
        {
            // A JSON array or any IList is enumerated; null, a scalar, a string or an object
            // yields an empty sequence.
            return value as IEnumerable<object> ?? (value is IList ? ((IList)value).Cast<object>() : Enumerable.Empty<object>());
        }

        internal static T Get<T>(Dictionary<string, object> map, string key)
        {
            object value;
            // A missing key or a JSON null gives default(T): null, 0 or false.
            if (!map.TryGetValue(key, out value) || value == null)
                return default(T);
            // Convert.ChangeType bridges the serializer's number types, e.g. an int 16 read with T
            // = ulong becomes 16UL; a value that cannot be converted throws.
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>
    /// One register of a context, backed by the property map from getChildren; each getter reads
    /// that map on every call, and m_val holds the last value read or written.
    /// </summary>
    public class RegistersContext : IRegistersContext
    {
        private readonly RegistersProxy proxy;
        private readonly Dictionary<string, object> properties;
        public ulong m_val;

        public RegistersContext(RegistersProxy proxy, Dictionary<string, object> properties)
        {
            this.proxy = proxy;
            this.properties = properties;
        }

        public string ID
        {
            get { return RemoteService.Get<string>(properties, "ID"); }
        }

        public string GetName()
        {
            return RemoteService.Get<string>(properties, "Name");
        }

        public int GetSize()
        {
            return RemoteService.Get<int>(properties, "Size");
        }

        public bool IsFloat()
        {
            return RemoteService.Get<bool>(properties, "Float");
        }

        public bool IsWriteable()
        {
            return RemoteService.Get<bool>(properties, "Writeable");
        }

        public Dictionary<string, object> GetProperties()
        {
            return properties;
        }

        /// <summary>
        /// Writes the register on the target and keeps the value as the shadow copy.
        /// </summary>
        public bool Set(ulong value)
        {
            object result;
            IStatus status;
            // The shadow value and the listeners change only after the back end accepts the write.
            if (!proxy.TryCommand(out result, out status, "set", ID, value))
                return false;
            m_val = value;
            // Listeners run synchronously on the caller's thread, after m_val has been updated.
            proxy.NotifyChanged(ID);
            return true;
        }

        public static byte[] ToByteArray(ulong value, int size)
        {
            // Sizes outside 1..8 give null. Otherwise the first size bytes in BitConverter's order
            // are kept, which is least significant first on little-endian machines: 0x1234 with
            // size 2 gives 0x34, 0x12.
            if (size <= 0 || size > 8)
                return null;
            return BitConverter.GetBytes(value).Take(size).ToArray();
        }
    }

    public class RegistersProxy : RemoteService
    {
        private readonly List<IRegistersListener> listeners = new List<IRegistersListener>();

        public RegistersProxy(Channel channel) : base(channel, "Registers")
        {
        }

        public void AddListener(IRegistersListener listener)
        {
            lock (listeners)
                listeners.Add(listener);
        }

        public void RemoveListener(IRegistersListener listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        internal void NotifyChanged(string contextId)
        {
            // Listeners are copied under the lock before being called, so a listener may add or
            // remove listeners while it is being notified.
            IRegistersListener[] copy;
            lock (listeners)
                copy = listeners.ToArray();
            foreach (IRegistersListener listener in copy)
                listener.RegisterChanged(contextId);
        }

        /// <summary>
        /// Reads the registers of a context with their values, keyed by name.
        /// </summary>
        public Dictionary<string, RegistersContext> GetRegisters(string contextId)
        {
            var registers = new Dictionary<string, RegistersContext>();
            // Makes one getChildren call plus one get per register; Command throws, so any single
            // failure aborts the whole read with a TcfException.
            foreach (object child in List(Command("getChildren", contextId)))
            {
                var register = new RegistersContext(this, Map(child));
                register.m_val = Convert.ToUInt64(Command("get", register.ID));
                // Keyed by name: a later register with the same name replaces the earlier one.
                registers[register.GetName()] = register;
            }
            return registers;
        }
    }

    public class MemoryProxy : RemoteService, IMemory
    {
        private readonly List<IMemoryListener> listeners = new List<IMemoryListener>();
        /// <summary>
        /// Called on every request, so memory access follows whatever context the owner reports at
        /// that moment.
        /// </summary>
        private readonly Func<string> contextId;

        public MemoryProxy(Channel channel, Func<string> contextId) : base(channel, "Memory")
        {
            this.contextId = contextId;
        }

        public void AddListener(IMemoryListener listener)
        {
            lock (listeners)
                listeners.Add(listener);
        }

        public void RemoveListener(IMemoryListener listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        public byte[] GetMemory(string memType, ulong address, int wordSize, int count, int mode, out MemoryError[] errors)
        {
            object result;
            IStatus status;
            // The byte length requested is count * wordSize, e.g. 4 words of 2 bytes request 8
            // bytes.
            if (!TryCommand(out result, out status, "get", contextId(), memType, address, count * wordSize))
            {
                // A failure is reported as one error covering the whole requested range, carrying
                // the status message; the return is then null rather than empty.
                errors = new[] { new MemoryError { addr = address, size = (ulong)(count * wordSize), msg = status.Message } };
                return null;
            }
            errors = new MemoryError[0];
            // Each element of the reply's array becomes one byte; errors is empty on success.
            return List(result).Select(Convert.ToByte).ToArray();
        }

        public List<MemoryError> SetMemory(string memType, ulong address, int wordSize, int count, int mode, byte[] data, out IStatus status)
        {
            object result;
            // At most count * wordSize bytes are written: with 10 data bytes, count 4 and wordSize
            // 2, only the first 8 are sent, as an int array.
            int size = Math.Min(data.Length, count * wordSize);
            if (!TryCommand(out result, out status, "set", contextId(), memType, address, data.Take(size).Select(b => (int)b).ToArray()))
                return new List<MemoryError> { new MemoryError { addr = address, size = (ulong)size, msg = status.Message } };
            IMemoryListener[] copy;
            lock (listeners)
                copy = listeners.ToArray();
            // Listeners hear of the change only after a successful write, and the context id is
            // requested again for each listener.
            foreach (IMemoryListener listener in copy)
                listener.OnMemoryChanged(contextId());
            return new List<MemoryError>();
        }
    }

    public class BreakpointsProxy : RemoteService, IBreakpoints
    {
        /// <summary>
        /// Local records keyed by each breakpoint's ID property; errors holds the back end's
        /// message for a failed add, or an empty string after a successful one.
        /// </summary>
        private readonly Dictionary<string, IBreakpointData> breakpoints = new Dictionary<string, IBreakpointData>();
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();

        public BreakpointsProxy(Channel channel) : base(channel, "Breakpoints")
        {
        }

        public bool Add(IBreakpointData breakpoint)
        {
            IStatus status;
            return Add(breakpoint, out status);
        }

        public bool Add(IBreakpointData breakpoint, out IStatus status)
        {
            object result;
            string id = Get<string>(breakpoint.GetProperties(), "ID");
            bool ok = TryCommand(out result, out status, "add", breakpoint.GetProperties());
            // The breakpoint is recorded even when the add fails, so GetProperties and GetError
            // can still answer for it; a breakpoint without an ID is sent but not recorded.
            if (id != null)
            {
                breakpoints[id] = breakpoint;
                errors[id] = ok ? string.Empty : status.Message;
            }
            return ok;
        }

        public bool Change(IBreakpointData breakpoint)
        {
            string id = Get<string>(breakpoint.GetProperties(), "ID");
            // Change means remove, then add. If removal fails, nothing is added. If the add fails,
            // the old breakpoint has already been removed on the back end, and the new one is
            // recorded with its error.
            return id != null && Remove(new List<string> { id }) && Add(breakpoint);
        }

        public bool Remove(List<string> ids)
        {
            IStatus status;
            return Remove(ids, out status);
        }

        public bool Remove(List<string> ids, out IStatus status)
        {
            object result;
            if (!TryCommand(out result, out status, "remove", ids))
                return false;
            // Local records are dropped only when the back end has accepted the removal.
            foreach (string id in ids)
            {
                breakpoints.Remove(id);
                errors.Remove(id);
            }
            return true;
        }

        public bool Enable(List<string> ids)
        {
            IStatus status;
            return SetEnabled(ids, true, out status);
        }

        public bool Enable(List<string> ids, out IStatus status)
        {
            return SetEnabled(ids, true, out status);
        }

        public bool Disable(List<string> ids)
        {
            IStatus status;
            return SetEnabled(ids, false, out status);
        }

        public bool Disable(List<string> ids, out IStatus status)
        {
            return SetEnabled(ids, false, out status);
        }

        private bool SetEnabled(List<string> ids, bool enabled, out IStatus status)
        {
            object result;
            // Enabling and disabling leave the local records untouched.
            return TryCommand(out result, out status, enabled ? "enable" : "disable", ids);
        }

        public IBreakpointData GetProperties(string id)
        {
            IBreakpointData data;
            return breakpoints.TryGetValue(id, out data) ? data : null;
        }

        public string GetError(string id)
        {
            string error;
            // An unknown ID and a successful add both give the empty string.
            return errors.TryGetValue(id, out error) ? error : string.Empty;
        }
    }

    public class RunControlProxy : RemoteService
    {
        private readonly List<IRunControlListener> listeners = new List<IRunControlListener>();

        public RunControlProxy(Channel channel) : base(channel, "RunControl")
        {
            // Subscribed once at construction; the handler runs on the channel's event thread, not
            // on the caller's thread.
            channel.EventReceived += OnEvent;
        }

        public void AddListener(IRunControlListener listener)
        {
            lock (listeners)
                listeners.Add(listener);
        }

        public void RemoveListener(IRunControlListener listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        private void OnEvent(string service, string name, object[] args)
        {
            // Every channel event arrives here, so events of other services are filtered out.
            if (service != "RunControl")
                return;
            IRunControlListener[] copy;
            lock (listeners)
                copy = listeners.ToArray();
            foreach (IRunControlListener listener in copy)
            {
                // Each event needs a minimum number of arguments and is otherwise ignored:
                // contextSuspended needs three and passes a fourth map argument or an empty map,
                // contextResumed needs one, and contextException needs two.
                if (name == "contextSuspended" && args.Length >= 3)
                    listener.ContextSuspended((string)args[0], Convert.ToUInt64(args[1]), (string)args[2], args.Length > 3 ? Map(args[3]) : new Dictionary<string, object>());
                else if (name == "contextResumed" && args.Length >= 1)
                    listener.ContextResumed((string)args[0]);
                else if (name == "contextException" && args.Length >= 2)
                    listener.ContextException((string)args[0], (string)args[1]);
            }
        }
    }

    public class LineNumbersProxy : RemoteService, ILineNumbers
    {
        public LineNumbersProxy(Channel channel) : base(channel, "LineNumbers")
        {
        }

        public bool MapAddressToSourceCode(string contextId, ulong startAddress, ulong endAddress, out List<CodeLocation> locations)
        {
            // Both directions share one helper; locations is never null, and it is empty on
            // failure or when nothing maps.
            return Map("mapToSource", out locations, contextId, startAddress, endAddress);
        }

        public bool MapSourceCodeToAddresses(string contextId, string file, int line, int column, out List<CodeLocation> locations)
        {
            return Map("mapToMemory", out locations, contextId, file, line, column);
        }

        private bool Map(string command, out List<CodeLocation> locations, params object[] args)
        {
            object result;
            IStatus status;
            locations = new List<CodeLocation>();
            if (!TryCommand(out result, out status, command, args))
                return false;
            foreach (object item in List(result))
            {
                // Missing fields come out as null or 0 through Get.
                var m = Map(item);
                locations.Add(new CodeLocation
                {
                    File = Get<string>(m, "File"), Function = Get<string>(m, "Function"),
                    SLine = Get<int>(m, "SLine"), SCol = Get<int>(m, "SCol"), ELine = Get<int>(m, "ELine"), ECol = Get<int>(m, "ECol"),
                    SAddr = Get<ulong>(m, "SAddr"), EAddr = Get<ulong>(m, "EAddr")
                });
            }
            return true;
        }
    }

    public class ExpressionsProxy : RemoteService
    {
        /// <summary>
        /// Expressions known to this proxy by ID: those it created and those fetched by GetContext;
        /// Dispose removes them.
        /// </summary>
        private readonly Dictionary<string, ExpressionInfo> contexts = new Dictionary<string, ExpressionInfo>();

        public ExpressionsProxy(Channel channel) : base(channel, "Expressions")
        {
        }

        public ExpressionInfo Create(string contextId, string expression)
        {
            object result;
            IStatus status;
            if (!TryCommand(out result, out status, "create", contextId, expression))
                return null;
            var info = Info(Map(result), expression);
            // An expression without an ID is returned but not cached.
            if (info.ID != null)
                contexts[info.ID] = info;
            return info;
        }

        private static ExpressionInfo Info(Dictionary<string, object> m, string expression)
        {
            // When given, expression overrides the back end's Expression field; GetContext passes
            // null, so the back end's text is used.
            return new ExpressionInfo
            {
                ID = Get<string>(m, "ID"), Expression = expression ?? Get<string>(m, "Expression"), ExprPath = Get<string>(m, "ExprPath"), Type = Get<string>(m, "Type"),
                Size = Get<int>(m, "Size"), Numchildren = Get<int>(m, "Numchildren"), CanAssign = Get<bool>(m, "CanAssign")
            };
        }

        public ExpressionInfo GetContext(string id)
        {
            ExpressionInfo info;
            object result;
            IStatus status;
            // A context that the back end made (a frame's local) is read from it.
            if (id != null && !contexts.ContainsKey(id) && TryCommand(out result, out status, "getContext", id))
                contexts[id] = Info(Map(result), null);
            // A lookup that fails on the back end is not cached, so the next call asks again; a
            // null id gives null without any command.
            return id != null && contexts.TryGetValue(id, out info) ? info : null;
        }

        public ValueInfo Evaluate(string id)
        {
            object result;
            IStatus status;
            if (!TryCommand(out result, out status, "evaluate", id))
                return null;
            var m = Map(result);
            // Value holds the bytes the back end sent, or null when it sent none; Val is the back
            // end's text.
            return new ValueInfo
            {
                Class = Get<int>(m, "Class"), Type = Get<string>(m, "Type"), Val = Get<string>(m, "Val"),
                Value = m.ContainsKey("Value") ? List(m["Value"]).Select(Convert.ToByte).ToArray() : null
            };
        }

        /// <summary>
        /// Creates and evaluates an expression in a frame, with the symbol of its type.
        /// </summary>
        public bool Compute(string contextId, string language, string expression, out ExpressionInfo info, out ValueInfo value, out SymbolInfo symbol, out IStatus status)
        {
            value = null;
            symbol = null;
            info = Create(contextId, expression);
            if (info == null)
            {
                status = new Status(StatusId, StatusSeverity.Error, "Unable to create expression " + expression);
                return false;
            }
            // The expression created here stays cached until Dispose is called with its ID.
            value = Evaluate(info.ID);
            // The symbol is that of the value's type; a value is computed with no status.
            symbol = value == null ? null : new SymbolsProxy(channel).GetContext(value.Type);
            // A failed evaluation leaves info set but value and symbol null, and the status
            // carries only the expression text.
            status = value == null ? new Status(StatusId, StatusSeverity.Error, expression) : null;
            return value != null;
        }

        public List<string> GetChildren(string contextId)
        {
            object result;
            IStatus status;
            // Child IDs as text; an empty list on failure.
            return TryCommand(out result, out status, "getChildren", contextId) ? List(result).Select(Convert.ToString).ToList() : new List<string>();
        }

        public List<ExpressionInfo> GetChildrenRange(string parentExpression, int first, int count)
        {
            object result;
            IStatus status;
            var children = new List<ExpressionInfo>();
            if (!TryCommand(out result, out status, "getChildrenRange", parentExpression, first, count))
                return children;
            // Children are built straight from the reply and are not cached, so GetContext on
            // their IDs goes to the back end.
            foreach (var m in List(result).Select(Map))
                children.Add(new ExpressionInfo { ID = Get<string>(m, "ID"), Expression = Get<string>(m, "Expression"), Val = Get<string>(m, "Val"), Type = Get<string>(m, "Type"), Numchildren = Get<int>(m, "Numchildren") });
            return children;
        }

        public void Dispose(string id)
        {
            object result;
            IStatus status;
            // Only cached expressions are disposed on the back end; an unknown or already disposed
            // ID does nothing.
            if (id != null && contexts.Remove(id))
                TryCommand(out result, out status, "dispose", id);
        }

        private readonly List<string> disposeQueue = new List<string>();

        /// <summary>
        /// Disposes the expression with the next flush.
        /// </summary>
        public void QueueDispose(string id)
        {
            // Nothing is checked here: Flush skips IDs that are not cached, so a repeated ID is
            // disposed only once.
            disposeQueue.Add(id);
        }

        public bool Assign(string id, string value)
        {
            object result;
            IStatus status;
            // The value is sent as text; the cached ExpressionInfo is left unchanged.
            return TryCommand(out result, out status, "assign", id, value);
        }

        public void Flush()
        {
            // Each ID goes through Dispose, so the cache and the back end stay in step; the queue
            // is emptied afterwards, skipped IDs included.
            foreach (string id in disposeQueue)
                Dispose(id);
            disposeQueue.Clear();
        }

        public static string GetExpressionValueAsString(DebugTarget target, Func<string> stringGetter, ExpressionInfo expression,
            SymbolInfo symbol, ValueInfo value, uint radix, ref bool canAssign, ref string typeName)
        {
            // typeName is replaced only when the symbol has a name; otherwise the caller's value
            // stays.
            if (symbol != null && symbol.Name != null)
                typeName = symbol.Name;
            // canAssign can only be narrowed: it stays true only if it was already true and the
            // expression allows assignment.
            canAssign = canAssign && expression != null && expression.CanAssign;
            // Without a value the caller shows its own error text.
            if (value == null)
                return expression == null ? null : expression.Val;
            // Without bytes, the back end's text is shown unchanged.
            if (value.Value == null)
                return value.Val;
            ulong number = value.GetValueAsUlong();
            // A pointer with a string getter shows its hex value, a space and the getter's text,
            // e.g. 500 gives 0x1F4 followed by that text.
            if (symbol != null && symbol.TypeClass == (int)TypeClass.Pointer && stringGetter != null)
                return "0x" + number.ToString("X") + " " + stringGetter();
            // Radix 16 gives upper-case hex without padding, e.g. 255 gives 0xFF; any other radix
            // gives decimal, 255.
            return radix == 16 ? "0x" + number.ToString("X") : number.ToString();
        }
    }

    public class SymbolsProxy : RemoteService
    {
        public SymbolsProxy(Channel channel) : base(channel, "Symbols")
        {
        }

        public SymbolInfo GetContext(string id)
        {
            object result;
            IStatus status;
            // A null type ID returns null without contacting the back end; so does any failure.
            if (id == null || !TryCommand(out result, out status, "getContext", id))
                return null;
            var m = Map(result);
            return new SymbolInfo { Name = Get<string>(m, "Name"), Length = Get<int>(m, "Length"), Size = Get<int>(m, "Size"), TypeClass = Get<int>(m, "TypeClass") };
        }

        public List<string> GetChildren(string typeId)
        {
            object result;
            IStatus status;
            return typeId != null && TryCommand(out result, out status, "getChildren", typeId) ? List(result).Select(Convert.ToString).ToList() : new List<string>();
        }

        public string Find(string contextId, string name)
        {
            object result;
            IStatus status;
            // A reply that is not a string also yields null.
            return TryCommand(out result, out status, "find", contextId, name) ? result as string : null;
        }
    }

    public class ResourcesProxy : RemoteService
    {
        public ResourcesProxy(Channel channel) : base(channel, "Resources")
        {
        }

        /// <summary>
        /// The DWT comparators of the target and who holds them: a list of dictionaries.
        /// </summary>
        public object QueryDWTAllocationSummary()
        {
            object result;
            IStatus status;
            // Either way the result is a List<object>, so a failure looks like an empty list.
            return TryCommand(out result, out status, "queryDWTAllocationSummary") ? List(result).ToList() : new List<object>();
        }
    }

    public class DeviceContextProxy : RemoteService, IDeviceContext
    {
        private readonly string contextId;

        public DeviceContextProxy(Channel channel, string contextId) : base(channel, "Device")
        {
            this.contextId = contextId;
        }

        public string GetName()
        {
            // Each call fetches the whole property map again; a failure gives null.
            return Get<string>(GetProperties(), "Name");
        }

        public Dictionary<string, object> GetProperties()
        {
            object result;
            IStatus status;
            return TryCommand(out result, out status, "getContext", contextId) ? Map(result) : new Dictionary<string, object>();
        }

        public bool SpecialOperation(DeviceSpecialOperation operation, out IStatus status)
        {
            object result;
            // The operation is sent by its enum member name.
            return TryCommand(out result, out status, "specialOperation", contextId, operation.ToString());
        }
    }

    public class StackTraceProxy : RemoteService
    {
        public StackTraceProxy(Channel channel) : base(channel, "StackTrace")
        {
        }

        public List<StackTraceInfo> GetChildren(string contextId)
        {
            object result;
            IStatus status;
            var frames = new List<StackTraceInfo>();
            // A failure gives an empty list, as does a reply without frames; frames keep the back
            // end's order.
            if (!TryCommand(out result, out status, "getChildren", contextId))
                return frames;
            foreach (object item in List(result))
            {
                var m = Map(item);
                frames.Add(new StackTraceInfo { ID = Get<string>(m, "ID"), IP = Get<ulong>(m, "IP"), FP = Get<ulong>(m, "FP"), RP = Get<ulong>(m, "RP"), File = Get<string>(m, "File"), Line = Get<int>(m, "Line"), Func = Get<string>(m, "Func") });
            }
            return frames;
        }
    }

    public class DisassemblyProxy : RemoteService
    {
        public DisassemblyProxy(Channel channel) : base(channel, "Disassembly")
        {
        }

        public AvrDisassemblyData[] Disassemble(string contextId, bool withSource, ulong address, int count)
        {
            object result;
            IStatus status;
            // Arguments are sent in the order address, count, withSource, which differs from the
            // parameter order.
            if (!TryCommand(out result, out status, "disassemble", contextId, address, count, withSource))
                return new AvrDisassemblyData[0];
            return List(result).Select(Map).Select(m => new AvrDisassemblyData
            {
                Address = Get<ulong>(m, "Address"), Bytes = Get<string>(m, "Bytes"), File = Get<string>(m, "File"), Line = Get<int>(m, "Line"), Opcode = Get<string>(m, "Opcode")
            }).ToArray();
        }
    }

    public class TraceProxy : RemoteService, ITraceProxy
    {
        public TraceProxy(Channel channel) : base(channel, "Trace")
        {
        }

        public ITcfTraceSession CreateSession(string contextId)
        {
            object result;
            IStatus status;
            // The reply is the new session's ID; the session sends every later command under that
            // ID through this proxy.
            return TryCommand(out result, out status, "createSession", contextId) ? new TcfTraceSession(this, (string)result) : null;
        }

        public void DestroySession(ITcfTraceSession session)
        {
            object result;
            IStatus status;
            TryCommand(out result, out status, "destroySession", session.GetId());
        }

        /// <summary>
        /// Every command carries the session id first and goes through the owning proxy's Trace
        /// service.
        /// </summary>
        private class TcfTraceSession : ITcfTraceSession
        {
            private readonly TraceProxy proxy;
            private readonly string id;

            public TcfTraceSession(TraceProxy proxy, string id)
            {
                this.proxy = proxy;
                this.id = id;
            }

            public string GetId()
            {
                return id;
            }

            public Dictionary<string, object> GetProperties()
            {
                object result;
                IStatus status;
                return proxy.TryCommand(out result, out status, "getProperties", id) ? Map(result) : new Dictionary<string, object>();
            }

            public void SetProperties(Dictionary<string, object> properties)
            {
                object result;
                IStatus status;
                proxy.TryCommand(out result, out status, "setProperties", id, properties);
            }

            public ICollection<int> GetSupportedTraceSourceTypes()
            {
                object result;
                IStatus status;
                // Trace source types as ints; empty on failure.
                return proxy.TryCommand(out result, out status, "getSupportedTypes", id) ? List(result).Select(Convert.ToInt32).ToList() : new List<int>();
            }

            public string Activate(TraceSourceType type, Dictionary<string, object> properties, out IStatus status)
            {
                object result;
                // Returns the new source's ID, or null when activation fails or the reply is not a
                // string.
                return proxy.TryCommand(out result, out status, "activate", id, (int)type, properties) ? result as string : null;
            }

            public bool Deactivate(string sourceId, out IStatus status)
            {
                object result;
                return proxy.TryCommand(out result, out status, "deactivate", id, sourceId);
            }

            public object GetTraceData(Dictionary<string, object> filter, long start, ulong size)
            {
                object result;
                IStatus status;
                // Failure gives null, while an empty reply gives an empty list.
                return proxy.TryCommand(out result, out status, "getData", id, filter, start, size) ? List(result).ToList() : null;
            }
        }
    }
}
