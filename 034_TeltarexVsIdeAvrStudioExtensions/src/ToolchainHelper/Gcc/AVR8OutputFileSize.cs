/*
 * Measures an 8-bit AVR output file. It runs the named size tool from the toolchain base path with
 * --format=sysv on the file, reads all of its standard output and parses each section line into a
 * name-to-size table. The sections are then summed into flash, ram and eeprom totals. A missing
 * tool throws FileNotFoundException before any process starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc
{
    /// <summary>
    /// Memory use of an 8-bit AVR output from its sections: program memory holds .text, .data and
    /// .bootloader; data memory .data, .bss and .noinit; EEPROM .eeprom.
    /// </summary>
    internal static class AVR8OutputFileSize
    {
        internal static Dictionary<string, ulong> GetMemoryUsage(string outputFile, string toolchainBasePath, string executableName)
        {
            string executable = Path.Combine(toolchainBasePath, executableName);
            if (!File.Exists(executable))
            {
                throw new FileNotFoundException("\nFile not Found : " + executable);
            }

            var process = new Process
            {
                StartInfo =
                {
                    FileName = executable,
                    Arguments = "--format=sysv \"" + outputFile + "\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };
            process.Start();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            var sections = new Dictionary<string, ulong>();
            // Matches lines that begin with a dotted section name and two numbers. For example,
            // ".text 1234 0" records .text as 1234; the address column is ignored, and a repeated
            // name keeps its last size.
            foreach (Match match in Regex.Matches(output, @"^(\.\w+)\s+(\d+)\s+\d+", RegexOptions.Multiline))
            {
                sections[match.Groups[1].Value] = Convert.ToUInt64(match.Groups[2].Value, CultureInfo.InvariantCulture);
            }

            // Absent sections count as 0, so a file with only .text 1000 and .data 20 gives flash
            // 1020, ram 20 and eeprom 0.
            Func<string, ulong> size = name => sections.ContainsKey(name) ? sections[name] : 0;
            return new Dictionary<string, ulong>
            {
                { "flash", size(".text") + size(".data") + size(".bootloader") },
                { "ram", size(".data") + size(".bss") + size(".noinit") },
                { "eeprom", size(".eeprom") }
            };
        }
    }
}
