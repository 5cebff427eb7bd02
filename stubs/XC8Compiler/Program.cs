// Stand-in for the XC8 compiler driver (xc8-cc.exe, and xc8.exe for the version query; outside code, not on
// this machine): "--ver" answers the compiler version; compiling and linking go to Debian's avr-gcc (the device
// given as -mmcu, no device pack), with the compiler's include folder beside this program (its xc.h brings in the
// device's I/O header); a link ("-o out.elf in.o ...") with "-Wl,--memorysummary,FILE" also writes a
// memory-usage XML whose used program and data bytes are the sizes of the objects' ELF sections. Device memory
// sizes are not known here: length and free are 0.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace XC8Compiler
{
    static class Program
    {
        const string Version = "2.31";

        static int Main(string[] args)
        {
            if (args.Contains("--ver") || args.Contains("--version"))
            {
                Console.WriteLine("XC8 C Compiler V" + Version);
                return 0;
            }
            var gcc = Process.Start(new ProcessStartInfo("avr-gcc", string.Join(" ", args
                .Where(a => !a.StartsWith("-mdfp=") && !a.StartsWith("-Wl,--memorysummary,"))
                .Concat(new[] { "-isystem" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "include") })
                .Select(a => "\"" + (a.StartsWith("-mcpu=") ? "-mmcu=" + a.Substring(6).ToLowerInvariant() : a).Replace("\"", "\\\"") + "\""))) { UseShellExecute = false });
            gcc.WaitForExit();
            if (gcc.ExitCode != 0 || args.Contains("-c"))
            {
                return gcc.ExitCode;
            }
            var inputs = args.Where(a => a.EndsWith(".o", StringComparison.OrdinalIgnoreCase)).ToList();
            long program = 0, data = 0;
            foreach (string input in inputs)
            {
                byte[] bytes = File.ReadAllBytes(input);
                foreach (var section in Sections(bytes))
                {
                    if (IsOneOf(section.Key, ".text", ".rodata", ".progmem", ".data"))
                    {
                        program += section.Value;
                    }
                    if (IsOneOf(section.Key, ".data", ".bss", ".noinit"))
                    {
                        data += section.Value;
                    }
                }
            }
            string summary = args.Where(a => a.StartsWith("-Wl,--memorysummary,")).Select(a => a.Substring("-Wl,--memorysummary,".Length)).FirstOrDefault();
            if (summary != null)
            {
                new XElement("summary",
                    Memory("program", program),
                    Memory("data", data)).Save(summary);
            }
            return 0;
        }

        static XElement Memory(string name, long used)
        {
            return new XElement("memory", new XAttribute("name", name),
                new XElement("units", "bytes"), new XElement("length", 0), new XElement("used", used), new XElement("free", 0));
        }

        static bool IsOneOf(string name, params string[] prefixes)
        {
            return prefixes.Any(p => name == p || name.StartsWith(p + "."));
        }

        /// <summary>
        /// Names and sizes of the sections of a 32-bit little-endian ELF object.
        /// </summary>
        static IEnumerable<KeyValuePair<string, long>> Sections(byte[] elf)
        {
            if (elf.Length < 52 || elf[0] != 0x7f || elf[1] != 'E' || elf[2] != 'L' || elf[3] != 'F')
            {
                yield break;
            }
            int shoff = BitConverter.ToInt32(elf, 32);
            int shentsize = BitConverter.ToUInt16(elf, 46);
            int shnum = BitConverter.ToUInt16(elf, 48);
            int shstrndx = BitConverter.ToUInt16(elf, 50);
            int names = BitConverter.ToInt32(elf, shoff + shstrndx * shentsize + 16);
            for (int i = 0; i < shnum; i++)
            {
                int header = shoff + i * shentsize;
                int nameStart = names + BitConverter.ToInt32(elf, header);
                int nameEnd = Array.IndexOf(elf, (byte)0, nameStart);
                yield return new KeyValuePair<string, long>(Encoding.ASCII.GetString(elf, nameStart, nameEnd - nameStart), BitConverter.ToUInt32(elf, header + 20));
            }
        }
    }
}
