/*
 * Works out flash, RAM and EEPROM use for a built output file by running a size tool from the
 * toolchain folder twice. The first run reads text, data and bss from the tool's default output;
 * the second, with --format=sysv, reads the size of the .eeprom section. The two helpers leave
 * their results in static fields, which GetMemoryUsage resets, combines and returns as a
 * dictionary. Because those fields are static, every call shares them.
 */
namespace ObvaFen.Library.Toolchain
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    public static class OutputFileSize
    {
        /// <summary>
        /// Runs the tool in sysv format and takes the number after ".eeprom" as the EEPROM size; if
        /// no such line is found, _eeprom keeps the zero set by GetMemoryUsage.
        /// </summary>
        private static void GetEEPROMSize(string objectFileNameWithPath, string toolchainBasePath, string executableName)
        {
            string executableNameWithPath = Path.Combine(toolchainBasePath, executableName);
            if (!File.Exists(executableNameWithPath))
            {
                // The check runs before any process starts, so a missing tool fails fast with its
                // full path in the message.
                throw new FileNotFoundException("\nFile not Found : " + executableNameWithPath);
            }

            var process = new Process
            {
                StartInfo =
                {
                    FileName = executableNameWithPath,
                    Arguments = " --format=sysv  \"" + objectFileNameWithPath + "\"",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            process.Start();
            StreamReader outputStreamReader = process.StandardOutput;
            string output = outputStreamReader.ReadToEnd();
            // For a line such as ".eeprom   16   8454144", group 2 captures "16", the section
            // size.
            Match match = Regex.Match(output, @"(.eeprom\s+)(\d+)");

            if (!match.Success)
            {
                return;
            }

            if (match.Groups.Count >= 2)
            {
                _eeprom = Convert.ToUInt64(match.Groups[2].Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads the default output: it skips one header line and takes the first three
        /// tab-separated columns of the next line as text, data and bss, e.g. "1234\t56\t78\t..."
        /// gives 1234, 56 and 78.
        /// </summary>
        private static void GetSizeInformation(string objectFileNameWithPath, string toolchainBasePath, string executableName)
        {
            string executableNameWithPath = Path.Combine(toolchainBasePath, executableName);
            if (!File.Exists(executableNameWithPath))
            {
                throw new FileNotFoundException("\nFile not Found : " + executableNameWithPath);
            }

            var process = new Process
            {
                StartInfo =
                {
                    FileName = executableNameWithPath,
                    Arguments = "\"" + objectFileNameWithPath + "\"",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            process.Start();
            StreamReader outputStreamReader = process.StandardOutput;
            outputStreamReader.ReadLine(); // skip header line
            string dataLine = outputStreamReader.ReadLine();

            // With no data line the three fields stay at zero.
            if (dataLine != null)
            {
                string[] items = dataLine.Split(new[] { '\t' });
                if (items.Any())
                {
                    _text = Convert.ToUInt64(items[0], CultureInfo.InvariantCulture);
                    _data = Convert.ToUInt64(items[1], CultureInfo.InvariantCulture);
                    _bss = Convert.ToUInt64(items[2], CultureInfo.InvariantCulture);
                }
            }
        }

        public static Dictionary<string, ulong> GetMemoryUsage(string outputFileNameWithPath, string toolchainBasePath, string executableName)
        {
            // The fields persist between calls, so they must be zeroed or a run with no EEPROM
            // match would keep an earlier file's value.
            _text = _data = _bss = _eeprom = 0;
            GetSizeInformation(outputFileNameWithPath, toolchainBasePath, executableName);
            GetEEPROMSize(outputFileNameWithPath, toolchainBasePath, executableName);
            // The text figure is reduced by the EEPROM bytes before it counts toward flash.
            if (_eeprom != 0)
            {
                _text -= _eeprom;
            }

            // Worked example: text 1000, data 20, bss 30, eeprom 16 gives text 984, flash
            // 984+20=1004, ram 20+30=50, eeprom 16; data counts toward both flash and RAM.
            return new Dictionary<string, ulong>()
            {
                { @"flash", _text + _data },
                { @"ram", _data + _bss },
                { @"eeprom", _eeprom }
            };
        }

        /// <summary>
        /// Scratch results shared by the helpers and GetMemoryUsage; they only mean something
        /// during one call.
        /// </summary>
        private static ulong _text;
        private static ulong _data;
        private static ulong _bss;
        private static ulong _eeprom;
    }
}
