// Stand-in for the debug back end (the device server that drives debugger probes or the simulator; outside code,
// not rebuilt): listens on 127.0.0.1 at the port given by --port=N, speaks TCF framing, and answers from a small
// model of a simulated target (memory, registers, run state, breakpoints). The launched program is read as a
// listing of its lines, symbols and locals, one a row: "line <hex address> <file> <line> <function>",
// "symbol <name> <hex address> <value>" or "local <function> <name> <value>"; a program that is no such file has
// none. A process has one stack frame, that of the line at its PC.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using ELFSharp.ELF;
using ELFSharp.ELF.Segments;

namespace AtBackend
{
    class Context
    {
        public string Id;
        public string Device;
        public readonly Dictionary<string, byte[]> Memory = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, ulong> Registers = new Dictionary<string, ulong>();
        public volatile bool Running;
        public readonly List<string[]> Lines = new List<string[]>();
        public readonly Dictionary<string, ulong[]> Symbols = new Dictionary<string, ulong[]>();
        public readonly List<string[]> Locals = new List<string[]>();
    }

    // An error the back end reports with its code: 131584 for a tool whose firmware must be upgraded.
    class CodedException : Exception
    {
        public readonly int Code;

        public CodedException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    class Program
    {
        static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        static readonly object modelLock = new object();
        static readonly Dictionary<string, Context> contexts = new Dictionary<string, Context>();
        static readonly Dictionary<string, ulong> breakpoints = new Dictionary<string, ulong>();
        static readonly Dictionary<string, Dictionary<string, object>> expressions = new Dictionary<string, Dictionary<string, object>>();
        // The programming target on the tool: an ATmega328P (its signature held least significant byte first, as
        // production files hold it), with the tool's and the bundled firmware revisions.
        static readonly Dictionary<string, byte[]> target = new Dictionary<string, byte[]>
        {
            { "prog", Enumerable.Repeat((byte)0xFF, 0x8000).ToArray() }, { "eeprom", Enumerable.Repeat((byte)0xFF, 0x400).ToArray() },
            { "fuses", new byte[] { 0x62, 0xD9, 0xFF } }, { "lockbits", new byte[] { 0xFF } }, { "signatures", new byte[] { 0x0F, 0x95, 0x1E } }
        };
        // Where each memory is loaded in an ELF file.
        static readonly Dictionary<string, uint> elfBase = new Dictionary<string, uint>
        {
            { "prog", 0 }, { "eeprom", 0x810000 }, { "fuses", 0x820000 }, { "lockbits", 0x830000 }, { "signatures", 0x840000 }
        };
        static string[] firmware;
        static Stream client;
        static readonly object sendLock = new object();

        static int Main(string[] args)
        {
            string portArg = args.FirstOrDefault(a => a.StartsWith("--port="));
            int port = portArg == null ? 0 : int.Parse(portArg.Substring(7));
            string firmwareArg = args.FirstOrDefault(a => a.StartsWith("--firmware="));
            if (firmwareArg != null)
                firmware = firmwareArg.Substring(11).Split('/');
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                using (TcpClient connection = listener.AcceptTcpClient())
                {
                    client = connection.GetStream();
                    Serve(client);
                }
            }
        }

        static void Serve(Stream stream)
        {
            List<string> message;
            while ((message = Read(stream)) != null)
            {
                if (message.Count < 4 || message[0] != "C")
                    continue;
                string token = message[1];
                object result;
                try
                {
                    object[] args = message.Skip(4).Select(a => a == "null" ? null : json.DeserializeObject(a)).ToArray();
                    lock (modelLock)
                    {
                        if (!Dispatch(message[2], message[3], args, out result))
                        {
                            Send("N", token);
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A coded error goes as an error report with its code, any other as its message.
                    var coded = ex as CodedException;
                    Send("R", token, json.Serialize(coded == null ? (object)ex.Message : new Dictionary<string, object> { { "Code", coded.Code }, { "Format", ex.Message } }), "null");
                    continue;
                }
                Send("R", token, "null", json.Serialize(result));
            }
        }

        static bool Dispatch(string service, string command, object[] a, out object result)
        {
            result = null;
            switch (service + "." + command)
            {
                case "Tools.getTools":
                    // Only the one simulator entry is ever listed here, whereas the real back end
                    // also reports the debugger probes it finds attached.
                    result = new[] { new Dictionary<string, object> { { "Type", "com.teltarex.avrdbg.tool.simulator" }, { "Name", "Simulator" },
                        { "Serial", "SIM-1" }, { "Connection", "com.teltarex.avrdbg.connection.simulator" } } };
                    return true;
                case "Tools.selfTest":
                    // Only the attached simulator answers its self-test.
                    if ((string)a[0] != "SIM-1")
                        throw new InvalidOperationException("No tool " + a[0] + " is attached");
                    result = "Self-test passed";
                    return true;
                case "Tools.checkFirmware":
                    // Only a tool given firmware revisions (--firmware=tool/bundled) knows the check.
                    if (firmware == null)
                        return false;
                    if (new Version(firmware[0]) < new Version(firmware[1]))
                        throw new CodedException(131584, "The tool's firmware " + firmware[0] + " is older than " + firmware[1] + ": upgrade required");
                    result = true;
                    return true;
                // Programming commands: interface and device first, then the command's own arguments.
                case "Programming.readDeviceId":
                    // The answer always comes from the fixed ATmega328P model. The interface and
                    // device named in the first two arguments are ignored, unlike on real
                    // hardware, where the signature is read from the attached part.
                    result = new Dictionary<string, object> { { "Signature", target["signatures"].Reverse().Aggregate(0, (v, b) => v << 8 | b) } };
                    return true;
                case "Programming.erase":
                    if (Convert.ToInt32(a[2]) == 0)
                        foreach (string memory in new[] { "prog", "eeprom", "lockbits" })
                            target[memory] = Enumerable.Repeat((byte)0xFF, target[memory].Length).ToArray();
                    return true;
                case "Programming.program":
                    foreach (var chunk in Load((string)a[3], (string)a[2]))
                        Array.Copy(chunk.Value, 0, target[(string)a[2]], chunk.Key, chunk.Value.Length);
                    return true;
                case "Programming.verify":
                    foreach (var chunk in Load((string)a[3], (string)a[2]))
                    {
                        int at = Enumerable.Range(0, chunk.Value.Length).FirstOrDefault(i => target[(string)a[2]][chunk.Key + i] != chunk.Value[i]) ;
                        if (target[(string)a[2]][chunk.Key + at] != chunk.Value[at])
                            throw new InvalidOperationException((string)a[2] == "signatures" ? "The file's device signature does not match the device"
                                : string.Format("Verify failed for {0} at address 0x{1:X}", a[2], chunk.Key + at));
                    }
                    return true;
                case "Programming.read":
                    File.WriteAllBytes((string)a[3], target[(string)a[2]]);
                    return true;
                case "Programming.readRegisters":
                    result = ((object[])a[2]).Cast<Dictionary<string, object>>().ToDictionary(r => (string)r["Name"],
                        r => (object)Enumerable.Range(0, Convert.ToInt32(r["Size"])).Aggregate(0, (v, i) => v | target[(string)r["AddressSpace"]][Convert.ToInt32(r["Address"]) + i] << 8 * i));
                    return true;
                case "Processes.launch":
                    var ctx = new Context { Id = "P" + (contexts.Count + 1), Device = (string)a[1] };
                    // These memory sizes are fixed, and the device name in the second argument is
                    // only stored. On a real target or a real simulator, the sizes follow the
                    // chosen device.
                    ctx.Memory["prog"] = new byte[0x10000];
                    ctx.Memory["data"] = new byte[0x1000];
                    ctx.Memory["eeprom"] = new byte[0x400];
                    for (int i = 0; i < 32; i++)
                        ctx.Registers["R" + i] = 0;
                    ctx.Registers["SREG"] = 0;
                    ctx.Registers["SP"] = 0x0FFF;
                    ctx.Registers["PC"] = 0;
                    if (a.Length > 2 && a[2] != null && File.Exists((string)a[2]))
                        Load(ctx, (string)a[2]);
                    contexts[ctx.Id] = ctx;
                    result = ctx.Id;
                    return true;
                case "Processes.terminate":
                    Get(a[0]).Running = false;
                    contexts.Remove((string)a[0]);
                    return true;
                case "Memory.get":
                    {
                        byte[] mem = Space(a[0], a[1]);
                        int addr = Convert.ToInt32(a[2]), size = Convert.ToInt32(a[3]);
                        if (addr < 0 || addr + size > mem.Length)
                            throw new InvalidOperationException("Address out of range");
                        result = mem.Skip(addr).Take(size).Select(b => (int)b).ToArray();
                        return true;
                    }
                case "Memory.set":
                    {
                        byte[] mem = Space(a[0], a[1]);
                        int addr = Convert.ToInt32(a[2]);
                        object[] data = (object[])a[3];
                        if (addr < 0 || addr + data.Length > mem.Length)
                            throw new InvalidOperationException("Address out of range");
                        for (int i = 0; i < data.Length; i++)
                            mem[addr + i] = Convert.ToByte(data[i]);
                        return true;
                    }
                case "Registers.getChildren":
                    {
                        Context c = Get(a[0]);
                        result = c.Registers.Keys.Select(k => new Dictionary<string, object> { { "ID", c.Id + "." + k }, { "Name", k },
                            { "Size", k == "PC" ? 4 : k == "SP" ? 2 : 1 }, { "Writeable", true } }).ToArray();
                        return true;
                    }
                case "Registers.get":
                    {
                        string[] id = ((string)a[0]).Split('.');
                        result = Get(id[0]).Registers[id[1]];
                        return true;
                    }
                case "Registers.set":
                    {
                        string[] id = ((string)a[0]).Split('.');
                        Context c = Get(id[0]);
                        if (!c.Registers.ContainsKey(id[1]))
                            throw new InvalidOperationException("No such register " + id[1]);
                        c.Registers[id[1]] = Convert.ToUInt64(a[1]);
                        return true;
                    }
                case "Breakpoints.add":
                    {
                        var props = (Dictionary<string, object>)a[0];
                        ulong location = Convert.ToUInt64(props.ContainsKey("Location") ? props["Location"] : 0);
                        // A source line is bound to the first address of its code.
                        if (props.ContainsKey("File"))
                        {
                            Context c = Get(((object[])props["ContextIds"])[0]);
                            int row = LineAt(c, (string)props["File"], Convert.ToInt32(props["Line"]));
                            if (row < 0)
                                throw new InvalidOperationException("No code at " + props["File"] + ":" + props["Line"]);
                            location = Hex(c.Lines[row][1]);
                        }
                        breakpoints[(string)props["ID"]] = location;
                        return true;
                    }
                case "Breakpoints.remove":
                    foreach (object id in (object[])a[0])
                        breakpoints.Remove((string)id);
                    return true;
                case "RunControl.resume":
                    {
                        Context c = Get(a[0]);
                        int mode = a.Length > 1 ? Convert.ToInt32(a[1]) : 0;
                        if (mode > 4)
                            throw new InvalidOperationException("Unsupported step mode " + mode);
                        if (!c.Running && mode > 0)
                        {
                            // Steps: 1 and 3 execute one instruction, 2 and 4 run to the start of the next source line.
                            Event("RunControl", "contextResumed", json.Serialize(c.Id));
                            ulong size = (ulong)c.Memory["prog"].Length;
                            int n = 0;
                            do
                                c.Registers["PC"] = (c.Registers["PC"] + 2) % size;
                            while (mode % 2 == 0 && !c.Lines.Any(l => Hex(l[1]) == c.Registers["PC"]) && ++n < (int)size / 2);
                            Suspended(c, "Step", null);
                        }
                        else if (!c.Running)
                        {
                            c.Running = true;
                            // A stop address, when given, ends the run there.
                            ulong? stopAt = a.Length > 3 && a[3] != null ? Convert.ToUInt64(a[3]) : (ulong?)null;
                            Event("RunControl", "contextResumed", json.Serialize(c.Id));
                            new Thread(() => Run(c, stopAt)) { IsBackground = true }.Start();
                        }
                        return true;
                    }
                case "RunControl.suspend":
                    {
                        Context c = Get(a[0]);
                        if (c.Running)
                        {
                            c.Running = false;
                            Suspended(c, "Suspended", null);
                        }
                        return true;
                    }
                case "RunControl.reset":
                    {
                        Context c = Get(a[0]);
                        c.Running = false;
                        c.Registers["PC"] = 0;
                        Suspended(c, "Reset", null);
                        return true;
                    }
                case "LineNumbers.mapToMemory":
                    {
                        Context c = Get(a[0]);
                        int row = LineAt(c, (string)a[1], Convert.ToInt32(a[2]));
                        result = row < 0 ? new object[0] : new[] { LineRange(c, row) };
                        return true;
                    }
                case "LineNumbers.mapToSource":
                    {
                        Context c = Get(a[0]);
                        ulong start = Convert.ToUInt64(a[1]), end = Convert.ToUInt64(a[2]);
                        var found = new List<Dictionary<string, object>>();
                        for (int i = 0; i < c.Lines.Count; i++)
                        {
                            var range = LineRange(c, i);
                            if ((ulong)range["SAddr"] <= end && (ulong)range["EAddr"] >= start)
                                found.Add(range);
                        }
                        result = found.ToArray();
                        return true;
                    }
                case "Expressions.create":
                    {
                        // "&name" is the symbol's address, "name" its value; in a frame a local of its function comes first.
                        string text = ((string)a[1]).Trim();
                        Context c = Get(a[0]);
                        string[] local = ((string)a[0]).Contains(".") ? FrameLocals(c).FirstOrDefault(l => l[2] == text) : null;
                        ulong[] symbol;
                        if (local == null && !c.Symbols.TryGetValue(text.TrimStart('&'), out symbol))
                            throw new InvalidOperationException("No symbol \"" + text + "\" in current context");
                        result = NewExpression(text, local != null ? ulong.Parse(local[3]) : text.StartsWith("&") ? c.Symbols[text.TrimStart('&')][0] : c.Symbols[text][1]);
                        return true;
                    }
                case "Expressions.getChildren":
                    result = FrameLocals(Get(a[0])).Select(l => NewExpression(l[2], ulong.Parse(l[3]))["ID"]).ToArray();
                    return true;
                case "Expressions.getContext":
                    result = expressions[(string)a[0]];
                    return true;
                case "Expressions.evaluate":
                    result = new Dictionary<string, object> { { "Val", expressions[(string)a[0]]["Value"].ToString() }, { "Type", expressions[(string)a[0]]["Type"] } };
                    return true;
                case "Symbols.getContext":
                    // The one type of the model: a 4-byte integer (type class 2).
                    result = new Dictionary<string, object> { { "Name", a[0] }, { "Size", 4 }, { "TypeClass", 2 } };
                    return true;
                case "StackTrace.getChildren":
                    {
                        Context c = Get(a[0]);
                        int row = LineOf(c, c.Registers["PC"]);
                        var frame = new Dictionary<string, object> { { "ID", c.Id + ".F0" }, { "IP", c.Registers["PC"] }, { "FP", c.Registers["SP"] }, { "Line", -1 } };
                        if (row >= 0)
                        {
                            frame["File"] = c.Lines[row][2];
                            frame["Line"] = int.Parse(c.Lines[row][3]);
                            frame["Func"] = c.Lines[row][4];
                        }
                        result = new[] { frame };
                        return true;
                    }
                case "Disassembly.disassemble":
                    {
                        // Each two-byte word of program memory, decoded, with the source line it belongs to.
                        Context c = Get(a[0]);
                        byte[] prog = c.Memory["prog"];
                        var lines = new List<Dictionary<string, object>>();
                        for (int i = 0, at = Convert.ToInt32(a[1]); i < Convert.ToInt32(a[2]) && at + 1 < prog.Length; i++, at += 2)
                        {
                            int row = LineOf(c, (ulong)at);
                            lines.Add(new Dictionary<string, object> { { "Address", at }, { "Bytes", string.Format("{0:X2} {1:X2}", prog[at], prog[at + 1]) },
                                { "Opcode", Decode(prog[at] | prog[at + 1] << 8, at) }, { "File", row < 0 ? null : c.Lines[row][2] }, { "Line", row < 0 ? 0 : int.Parse(c.Lines[row][3]) } });
                        }
                        result = lines.ToArray();
                        return true;
                    }
            }
            return false;
        }

        static void Load(Context c, string program)
        {
            foreach (string row in File.ReadAllLines(program))
            {
                string[] f = row.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 5 && f[0] == "line")
                    c.Lines.Add(f);
                else if (f.Length == 4 && f[0] == "symbol")
                    c.Symbols[f[1]] = new[] { Hex(f[2]), ulong.Parse(f[3]) };
                else if (f.Length == 4 && f[0] == "local")
                    c.Locals.Add(f);
            }
            c.Lines.Sort((x, y) => Hex(x[1]).CompareTo(Hex(y[1])));
        }

        // The row of the line that holds the address: a line runs from its address up to the next line's.
        static int LineOf(Context c, ulong address)
        {
            int row = c.Lines.FindLastIndex(l => Hex(l[1]) <= address);
            return row >= 0 && (row + 1 < c.Lines.Count || address < Hex(c.Lines[row][1]) + 2) ? row : -1;
        }

        // A row's source line and its addresses: a line runs from its address up to the next line's.
        static Dictionary<string, object> LineRange(Context c, int row)
        {
            ulong from = Hex(c.Lines[row][1]), to = row + 1 < c.Lines.Count ? Hex(c.Lines[row + 1][1]) - 1 : from + 1;
            return new Dictionary<string, object> { { "File", c.Lines[row][2] }, { "Function", c.Lines[row][4] },
                { "SLine", int.Parse(c.Lines[row][3]) }, { "ELine", int.Parse(c.Lines[row][3]) }, { "SAddr", from }, { "EAddr", to } };
        }

        // The first row of code of a source line; -1 for a line with no code.
        static int LineAt(Context c, string file, int line)
        {
            return c.Lines.FindIndex(l => string.Equals(Path.GetFileName(l[2]), Path.GetFileName(file), StringComparison.OrdinalIgnoreCase) && int.Parse(l[3]) == line);
        }

        // The locals of the function that the frame's PC is in.
        static IEnumerable<string[]> FrameLocals(Context c)
        {
            int row = LineOf(c, c.Registers["PC"]);
            return row < 0 ? Enumerable.Empty<string[]>() : c.Locals.Where(l => l[1] == c.Lines[row][4]);
        }

        static Dictionary<string, object> NewExpression(string text, ulong value)
        {
            string id = "E" + (expressions.Count + 1);
            expressions[id] = new Dictionary<string, object> { { "ID", id }, { "Expression", text }, { "Type", "int" }, { "Size", 4 }, { "Value", value } };
            return expressions[id];
        }

        // A few AVR instructions by name; any other word as data.
        static string Decode(int word, int at)
        {
            if (word == 0)
                return "NOP";
            if (word == 0x9508)
                return "RET";
            if ((word & 0xF000) == 0xE000)
                return string.Format("LDI R{0}, 0x{1:X2}", 16 + (word >> 4 & 0xF), (word >> 4 & 0xF0) | (word & 0xF));
            if ((word & 0xF000) == 0xC000)
                return string.Format("RJMP 0x{0:X4}", at + 2 + (((word & 0xFFF) ^ 0x800) - 0x800) * 2);
            return string.Format(".dw 0x{0:X4}", word);
        }

        static ulong Hex(string text)
        {
            return Convert.ToUInt64(text.StartsWith("0x") ? text.Substring(2) : text, 16);
        }

        // Executes one two-byte instruction a millisecond until a breakpoint address or a suspend.
        static void Run(Context c, ulong? stopAt)
        {
            while (true)
            {
                Thread.Sleep(1);
                lock (modelLock)
                {
                    if (!c.Running)
                        return;
                    // Running only moves the PC on by one word each time round, without decoding
                    // or executing anything. Registers and memory therefore stay unchanged, unlike
                    // a real simulator or probe, which runs the loaded code.
                    c.Registers["PC"] = (c.Registers["PC"] + 2) % (ulong)c.Memory["prog"].Length;
                    string hit = breakpoints.Where(b => b.Value == c.Registers["PC"]).Select(b => b.Key).FirstOrDefault();
                    if (hit != null || c.Registers["PC"] == stopAt)
                    {
                        c.Running = false;
                        Suspended(c, hit != null ? "Breakpoint" : "Suspended", hit);
                        return;
                    }
                }
            }
        }

        static void Suspended(Context c, string reason, string bp)
        {
            var state = new Dictionary<string, object>();
            if (bp != null)
                state["BreakpointID"] = bp;
            Event("RunControl", "contextSuspended", json.Serialize(c.Id), json.Serialize(c.Registers["PC"]), json.Serialize(reason), json.Serialize(state));
        }

        // The loadable segments of the ELF file that fall in the memory, at their offsets in it.
        static IEnumerable<KeyValuePair<int, byte[]>> Load(string path, string memory)
        {
            uint low = elfBase[memory];
            using (var elf = ELFReader.Load<uint>(path))
                return elf.Segments.Where(s => s.Type == SegmentType.Load && s.FileSize > 0 && s.PhysicalAddress >= low && s.PhysicalAddress < low + 0x10000)
                    .Select(s => new KeyValuePair<int, byte[]>((int)(s.PhysicalAddress - low), s.GetFileContents())).ToList();
        }

        static Context Get(object id)
        {
            Context c;
            // A frame's id names its process before the dot.
            if (!contexts.TryGetValue(((string)id).Split('.')[0], out c))
                throw new InvalidOperationException("No such context " + id);
            return c;
        }

        static byte[] Space(object ctx, object name)
        {
            byte[] mem;
            if (!Get(ctx).Memory.TryGetValue((string)name, out mem))
                throw new InvalidOperationException("No such memory " + name);
            return mem;
        }

        static void Event(string service, string name, params string[] args)
        {
            Send(new[] { "E", service, name }.Concat(args).ToArray());
        }

        static void Send(params string[] tokens)
        {
            var buffer = new MemoryStream();
            foreach (string t in tokens)
            {
                byte[] b = Encoding.UTF8.GetBytes(t);
                buffer.Write(b, 0, b.Length);
                buffer.WriteByte(0);
            }
            buffer.WriteByte(3);
            buffer.WriteByte(1);
            lock (sendLock)
                client.Write(buffer.ToArray(), 0, (int)buffer.Length);
        }

        static List<string> Read(Stream input)
        {
            var tokens = new List<string>();
            var token = new MemoryStream();
            int previous = -1;
            while (true)
            {
                int b;
                try { b = input.ReadByte(); } catch (IOException) { return null; }
                if (b < 0)
                    return null;
                // Every byte 3 is dropped, and only 3 followed by 1 ends a message. A data byte 3,
                // which TCF framing sends as 3 followed by 0, therefore ends the current token
                // here instead of being kept. Send likewise writes token bytes without that
                // escaping.
                if (previous == 3 && b == 1)
                    return tokens;
                if (b == 0)
                {
                    tokens.Add(Encoding.UTF8.GetString(token.ToArray()));
                    token.SetLength(0);
                }
                else if (b != 3)
                    token.WriteByte((byte)b);
                previous = b;
            }
        }
    }
}
