// Programming commands run on a programming target one after the other, reporting to a listener.
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands
{
    /// <summary>
    /// Wraps each operation of the back end's programming service as a command object. A subclass
    /// names the remote operation and supplies its extra arguments, and the base Execute sends them
    /// through ProgrammingTarget.Call, stores the answer in Result and logs to the listener before
    /// and after the call. The register commands send each register as a dictionary. They turn the
    /// answer map into register values (read) or per-register bit masks (verify). TargetCommandSet
    /// runs a list of commands, one per ExecuteNextCommand call, and reports progress after each
    /// run. It reports Done when the last command finishes or when a command fails.
    /// </summary>
    public delegate void DoneMethod(IStatus status, object outObject);

    public delegate void LogMethodDelegate(string message);

    public delegate void ProgressMethodDelegate(int percentage);

    public interface ITargetCmdListener
    {
        bool CancelCommandExecution { get; set; }
        void Log(string message);
        void Progress(int percentage);
        void Done(IStatus status, object outObject);
    }

    /// <summary>
    /// Forwards each callback to the delegate given at construction; a null delegate makes that
    /// callback do nothing, so a listener may supply only log, only progress or only done.
    /// </summary>
    public class TargetCmdListener : ITargetCmdListener
    {
        private readonly LogMethodDelegate log;
        private readonly ProgressMethodDelegate progress;
        private readonly DoneMethod done;

        public TargetCmdListener(LogMethodDelegate log, ProgressMethodDelegate progress, DoneMethod done)
        {
            this.log = log;
            this.progress = progress;
            this.done = done;
        }

        public bool CancelCommandExecution { get; set; }

        public void Log(string message)
        {
            log?.Invoke(message);
        }

        public void Progress(int percentage)
        {
            progress?.Invoke(percentage);
        }

        public void Done(IStatus status, object outObject)
        {
            done?.Invoke(status, outObject);
        }

        /// <summary>
        /// Goes through Done, so a null done delegate is skipped here as well.
        /// </summary>
        public void ReportAsDone(IStatus status, object outObject)
        {
            Done(status, outObject);
        }
    }

    public interface ITargetCommand
    {
        TargetCmdListener Listener { get; }
        object Result { get; }
        IStatus Execute(ProgrammingTarget target);
    }

    /// <summary>
    /// A command of the back end's programming service.
    /// </summary>
    public abstract class TargetCommand : ITargetCommand
    {
        protected TargetCommand(string iface, string device, TargetCmdListener listener)
        {
            Interface = iface;
            Device = device;
            Listener = listener;
        }

        public string Interface { get; private set; }
        public string Device { get; private set; }
        public TargetCmdListener Listener { get; private set; }
        public object Result { get; protected set; }

        protected abstract string Name { get; }

        protected abstract object[] Arguments { get; }

        /// <summary>
        /// The remote call always gets Interface and Device first, then the subclass's Arguments in
        /// order. For example, a ChipErase with mode 1 and key k calls "erase" with (iface, device,
        /// 1, k). With a listener, "&lt;Name&gt; ..." is logged before the call and the returned
        /// status message after it.
        /// </summary>
        public virtual IStatus Execute(ProgrammingTarget target)
        {
            object result;
            IStatus status;
            var args = new List<object> { Interface, Device };
            args.AddRange(Arguments);
            if (Listener != null)
                Listener.Log(Name + " ...");
            target.Call(out result, out status, Name, args.ToArray());
            // Result is overwritten on every run, failed or not, so a value from an earlier run
            // never survives.
            Result = result;
            if (Listener != null)
                Listener.Log(status.Message);
            return status;
        }
    }

    public class ChipErase : TargetCommand
    {
        public ChipErase(string iface, string device, int mode, string key, TargetCmdListener listener) : base(iface, device, listener)
        {
            Mode = mode;
            Key = key;
        }

        public int Mode { get; private set; }
        public string Key { get; private set; }
        protected override string Name { get { return "erase"; } }
        protected override object[] Arguments { get { return new object[] { Mode, Key }; } }
    }

    public class WriteMemory : TargetCommand
    {
        private readonly string memory, path;
        private readonly bool erase, verify;

        public WriteMemory(string memory, string iface, string device, string path, bool erase, bool verify, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.memory = memory;
            this.path = path;
            this.erase = erase;
            this.verify = verify;
        }

        protected override string Name { get { return "program"; } }
        protected override object[] Arguments { get { return new object[] { memory, path, erase, verify }; } }
    }

    public class VerifyMemory : TargetCommand
    {
        private readonly string memory, path;
        private readonly bool fromFile;

        public VerifyMemory(string memory, string iface, string device, string path, TargetCmdListener listener, bool fromFile) : base(iface, device, listener)
        {
            this.memory = memory;
            this.path = path;
            this.fromFile = fromFile;
        }

        protected override string Name { get { return "verify"; } }
        protected override object[] Arguments { get { return new object[] { memory, path, fromFile }; } }
    }

    public class ReadMemory : TargetCommand
    {
        private readonly string memory, path;

        public ReadMemory(string memory, string iface, string device, string path, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.memory = memory;
            this.path = path;
        }

        protected override string Name { get { return "read"; } }
        protected override object[] Arguments { get { return new object[] { memory, path }; } }
    }

    public class ReadRegisters : TargetCommand
    {
        /// <summary>
        /// The caller's own list: Execute writes values into these same register objects and
        /// returns the list as Result, so the caller sees the read values without copying.
        /// </summary>
        private readonly List<TargetRegister> registers;

        public ReadRegisters(string iface, string device, ref List<TargetRegister> registers, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.registers = registers;
        }

        protected override string Name { get { return "readRegisters"; } }
        protected override object[] Arguments { get { return new object[] { Addresses(registers) }; } }

        /// <summary>
        /// The answer maps register name to value. Each register whose Name is a key gets that
        /// value as a uint, and a register absent from the map keeps its previous Value. The status
        /// from the call is returned unchanged.
        /// </summary>
        public override IStatus Execute(ProgrammingTarget target)
        {
            IStatus status = base.Execute(target);
            var values = RemoteService.Map(Result);
            foreach (TargetRegister register in registers)
            {
                object value;
                if (values.TryGetValue(register.Name, out value))
                    register.Value = System.Convert.ToUInt32(value);
            }
            Result = registers;
            return status;
        }

        /// <summary>
        /// Builds one dictionary per register, in list order, with keys Name, Address, Size,
        /// AddressSpace and Value. Value is null when HasValue is false. WriteRegisters and
        /// VerifyRegisters reuse this shape.
        /// </summary>
        internal static List<Dictionary<string, object>> Addresses(List<TargetRegister> registers)
        {
            return registers.ConvertAll(r => new Dictionary<string, object>
            {
                { "Name", r.Name }, { "Address", r.Address }, { "Size", r.Size }, { "AddressSpace", r.AddressSpace }, { "Value", r.HasValue ? (object)r.Value : null }
            });
        }
    }

    public class WriteRegisters : TargetCommand
    {
        private readonly List<TargetRegister> registers;

        public WriteRegisters(string iface, string device, List<TargetRegister> registers, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.registers = registers;
        }

        protected override string Name { get { return "writeRegisters"; } }
        /// <summary>
        /// Same dictionary shape as ReadRegisters, so each register's current Value travels with
        /// the request.
        /// </summary>
        protected override object[] Arguments { get { return new object[] { ReadRegisters.Addresses(registers) }; } }
    }

    public class VerifyRegisters : TargetCommand
    {
        private readonly List<TargetRegister> registers;

        public VerifyRegisters(string iface, string device, List<TargetRegister> registers, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.registers = registers;
        }

        protected override string Name { get { return "verifyRegisters"; } }
        protected override object[] Arguments { get { return new object[] { ReadRegisters.Addresses(registers) }; } }

        /// <summary>
        /// The back end answers the differing bits of each register; any gives a mismatch.
        /// </summary>
        public override IStatus Execute(ProgrammingTarget target)
        {
            IStatus status = base.Execute(target);
            // Each answer value becomes a uint mask keyed by register name. For example, {PORTB:
            // 0, DDRB: 4} counts as a mismatch because DDRB's mask has bit 2 set.
            var masks = RemoteService.Map(Result).ToDictionary(kv => kv.Key, kv => System.Convert.ToUInt32(kv.Value));
            // A failed call keeps its own status, and an empty map counts as all zero, so it
            // passes.
            if (!status.IsOk() || masks.All(kv => kv.Value == 0))
                return status;
            // The mask dictionary goes into the exception, so a caller can see which registers and
            // bits differed.
            return new Status(RemoteService.StatusId, StatusSeverity.Error, "Verify of registers failed", new RegistersMismatchException(masks));
        }
    }

    /// <summary>
    /// This command and the two following security-bit commands send only interface and device; the
    /// operation name alone tells them apart.
    /// </summary>
    public class GetSecurityBit : TargetCommand
    {
        public GetSecurityBit(string iface, string device, TargetCmdListener listener) : base(iface, device, listener)
        {
        }

        protected override string Name { get { return "getSecurityBit"; } }
        protected override object[] Arguments { get { return new object[0]; } }
    }

    public class SetSecurityBit : TargetCommand
    {
        public SetSecurityBit(string iface, string device, TargetCmdListener listener) : base(iface, device, listener)
        {
        }

        protected override string Name { get { return "setSecurityBit"; } }
        protected override object[] Arguments { get { return new object[0]; } }
    }

    public class VerifySecurityBit : TargetCommand
    {
        public VerifySecurityBit(string iface, string device, TargetCmdListener listener) : base(iface, device, listener)
        {
        }

        protected override string Name { get { return "verifySecurityBit"; } }
        protected override object[] Arguments { get { return new object[0]; } }
    }

    /// <summary>
    /// The constructor takes memory before iface and device, but the remote call still receives
    /// interface and device first, then memory, address and value.
    /// </summary>
    public class WriteOsccalValue : TargetCommand
    {
        private readonly string memory;
        private readonly uint address;
        private readonly int value;

        public WriteOsccalValue(string memory, string iface, string device, uint address, int value, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.memory = memory;
            this.address = address;
            this.value = value;
        }

        protected override string Name { get { return "writeOsccal"; } }
        protected override object[] Arguments { get { return new object[] { memory, address, value }; } }
    }

    public class VerifyOsccalValue : TargetCommand
    {
        private readonly string memory;
        private readonly uint address;
        private readonly int value;

        public VerifyOsccalValue(string memory, string iface, string device, uint address, int value, TargetCmdListener listener) : base(iface, device, listener)
        {
            this.memory = memory;
            this.address = address;
            this.value = value;
        }

        protected override string Name { get { return "verifyOsccal"; } }
        protected override object[] Arguments { get { return new object[] { memory, address, value }; } }
    }

    /// <summary>
    /// next is the index of the command to run. Only ExecuteNextCommand changes it, and only
    /// upward, so each command in a set runs at most once and a set cannot be restarted.
    /// </summary>
    public class TargetCommandSet
    {
        private readonly IList<ITargetCommand> commands;
        private int next;

        public TargetCommandSet(IList<ITargetCommand> commands, TargetCmdListener listener)
        {
            this.commands = commands;
            Listener = listener;
        }

        public TargetCmdListener Listener { get; private set; }

        public ITargetCommand NextCommand
        {
            // Null once every command has run.
            get { return HasNextCommand() ? commands[next] : null; }
        }

        public bool HasNextCommand()
        {
            return next < commands.Count;
        }

        /// <summary>
        /// Call only while HasNextCommand is true; on an exhausted set commands[next] indexes past
        /// the end of the list.
        /// </summary>
        public void ExecuteNextCommand(ProgrammingTarget target, out IStatus status)
        {
            ITargetCommand command = commands[next++];
            status = command.Execute(target);
            // Done fires after the last command or after any failing command. A failure does not
            // stop later calls, so whether to continue is up to the caller reading status.
            if (!HasNextCommand() || !status.IsOk())
                Listener?.Done(status, command.Result);
            // Progress counts commands run, not work done, and uses integer division: with three
            // commands it reports 33, 66, then 100. It is reported after Done.
            Listener?.Progress(100 * next / commands.Count);
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService
{
    /// <summary>
    /// Carries an upgrade's progress and log reporting, scaled to minimum..maximum.
    /// </summary>
    public class ProgressUpdater
    {
        public ProgressUpdater(TargetCommands.ProgressMethodDelegate progress, TargetCommands.LogMethodDelegate log, int minimum, int maximum, object parent)
        {
        }
    }
}
