/*
 * MemoryRanges keeps a list of memory ranges, each with a start address, a size, an applet and an
 * argument string. It saves them to CSV, loads them from CSV and exports them as a list of
 * dictionaries. Saving and exporting keep only valid ranges, meaning those with an applet and a
 * non-zero size. Loading keeps rows that have five or six columns and numeric first two fields.
 * Both file methods catch exceptions and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Teltarex.VsIde.AvrStudio.FirmwareUpgradeService.DeviceKit;
using Teltarex.VsIde.AvrStudio.Services.Utilities;
using Teltarex.VsIde.AvrStudio.ToolService.AVRISP;
using Teltarex.VsIde.AvrStudio.ToolService.AVRISPMKII;
using Teltarex.VsIde.AvrStudio.ToolService.DragonEdbg;
using Teltarex.VsIde.AvrStudio.ToolService.Common;
using Teltarex.VsIde.AvrStudio.Utils.ReadWriteCsv;
using System.Globalization;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class MemoryRanges
    {
        public List<MemoryRange> Ranges { get; private set; }

        public MemoryRanges()
        {
            this.Ranges = new List<MemoryRange>();
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so changes made through either reference
        /// are shared.
        /// </summary>
        public MemoryRanges(List<MemoryRange> ranges)
        {
            this.Ranges = ranges;
        }

        /// <summary>
        /// Any exception, whether from opening the file or from writing, is caught and reported as
        /// false. Ranges that are not valid are silently left out.
        /// </summary>
        public bool ToFile(string path)
        {
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(path))
                {
                    CsvRow header = new CsvRow
                    {
                        "StartAddress",
                        "Size",
                        "AppletType",
                        "AppletName",
                        "AppletPath",
                        "Args",
                    };
                    writer.WriteRow(header);

                    foreach (MemoryRange range in Ranges)
                    {
                        if (range.IsValid())
                        {
                            CsvRow row = new CsvRow
                            {
                                string.Format("{0}", range.StartAddress),
                                string.Format("{0}", range.Size),
                                range.Applet.Type,
                                range.Applet.Name,
                                range.Applet.Path,
                                range.Args,
                            };
                            writer.WriteRow(row);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for a missing file or on any exception. Rows are appended to Ranges
        /// without clearing it first, so loading the same file twice duplicates every range. Ranges
        /// added before an exception are kept.
        /// </summary>
        public bool FromFile(string path)
        {
            if (!File.Exists(path))
                return false;

            try
            {
                using (CsvFileReader reader = new CsvFileReader(path))
                {
                    CsvRow row = new CsvRow();

                    while (reader.ReadRow(row))
                    {
                        // The header row also has six columns, but "StartAddress" fails both
                        // number parses, so it is skipped. Five-column rows get empty Args.
                        if (row.Count == 5 || row.Count == 6)
                        {
                            ulong startAddress, size;
                            // Decimal is tried before hex, which has no 0x prefix. For example,
                            // "10" reads as 10 and not 16, while "1A" fails decimal and reads as
                            // hex 26.
                            if (ulong.TryParse(row[0], out startAddress) || ulong.TryParse(row[0], NumberStyles.HexNumber, null, out startAddress))
                            {
                                if (ulong.TryParse(row[1], out size) || ulong.TryParse(row[1], NumberStyles.HexNumber, null, out size))
                                {
                                    // The file stores the type in column 2 and the name in column
                                    // 3, but the Applet constructor takes the name first, hence
                                    // row[3] before row[2].
                                    Ranges.Add(new MemoryRange(startAddress, size, 
                                        new Applet(row[3], row[2], row[4]), row.Count == 6 ? row[5] : ""));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each valid range becomes a dictionary with the keys Start, Size, Type, Path and Args.
        /// The applet's Name is not included.
        /// </summary>
        public List<object> ToPropertyList()
        {
            List<object> retval = new List<object>();

            foreach (MemoryRange range in Ranges)
            {
                if (range.IsValid())
                {
                    Dictionary<string, object> rangeData = new Dictionary<string, object>();

                    rangeData["Start"] = range.StartAddress;
                    rangeData["Size"] = range.Size;
                    rangeData["Type"] = range.Applet.Type;
                    rangeData["Path"] = range.Applet.Path;
                    rangeData["Args"] = range.Args;

                    retval.Add(rangeData);

                }
            }
            return retval;
        }

        public class Applet
        {
            public Applet(string name, string type, string path)
            {
                Name = name;
                Type = type;
                Path = path;
            }

            public string Name { get; private set; }
            public string Type { get; private set; }
            public string Path { get; private set; }
        }

        public class MemoryRange
        {
            public ulong StartAddress { get; set; }
            public ulong Size { get; set; }
            public Applet Applet { get; set; }
            public string Args { get; set; }

            public MemoryRange(ulong startAddress, ulong size, Applet applet, string args)
            {
                this.StartAddress = startAddress;
                Size = size;
                Applet = applet;
                Args = args;
            }

            /// <summary>
            /// A range counts as valid when an applet is set and Size is at least 1. StartAddress
            /// is not checked.
            /// </summary>
            public bool IsValid()
            {
                return Applet != null && Size > 0;
            }
        }
    }
}
