using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Toolchain.XC8ToolchainProvider.Toolchain.C.ToolchainOptionsHelper;
using ObvaFen.Services;

namespace Toolchain.XC8ToolchainProvider.Toolchain.MemoryStats
{
    /// <summary>
    /// Turns the compiler's memory report into the host's flash and ram usage figures.
    /// </summary>
    public class DataMemoryStats
    {

        MemoryFileParser parser;

        public DataMemoryStats()
            : this(new MemoryFileParser())
        {
        }

        /// <summary>
        /// Accepts another parser, since getDataMemoryUsageInformation is virtual.
        /// </summary>
        public DataMemoryStats(MemoryFileParser memoryFileParser)
        {
            parser = memoryFileParser;
        }


        /// <summary>
        /// Parses the memoryfile.xml from the outputfile to get the memory usage information
        /// </summary>
        /// <param name="outputfile"></param>
        /// <returns></returns>
        public Dictionary<string, UInt64> GetDataMemoryUsage(string outputfile)
        {
            Dictionary<string, UInt64> dataMemoryUsage = new Dictionary<string, ulong>();
            try
            {
                if (File.Exists(outputfile))
                {
                    // Only the output file's own folder is searched; the file name comes from
                    // resources.
                    string memoryFilePath = (from path in Directory.EnumerateFiles(Path.GetDirectoryName(outputfile), Resources.memoryFileName) select path).FirstOrDefault();

                    if (!string.IsNullOrEmpty(memoryFilePath) && File.Exists(memoryFilePath))
                    {
                        // memoryFilePath is already rooted, so Path.Combine returns it unchanged.
                        var memoryUsageInformation = parser.getDataMemoryUsageInformation(Path.Combine(outputfile, memoryFilePath).ToString());
                        // 'program' and 'data' is the name of memory types i.e flash and RAM in XC8 memoryfile.xml
                        // used = Used = Amount of memory used. free = amount of memory free
                        if (memoryUsageInformation.Count > 0 && (memoryUsageInformation.ContainsKey("program") && memoryUsageInformation.ContainsKey("data")))
                        {
                            //Program memory = flash and Data memory = ram
                            dataMemoryUsage.Add("flash", Convert.ToUInt64(memoryUsageInformation["program"].used));
                            // Both keys are added only when the report has both "program" and
                            // "data"; otherwise the result is empty.
                            dataMemoryUsage.Add("ram", Convert.ToUInt64(memoryUsageInformation["data"].used));  
                        }
                    }
                }
            }
            catch (Exception e)
            {
                XC8ToolchainStatusReportService.ReportStatus(ObvaFen.Services.StatusSeverity.Error, "XC8Toolchain could not retrieve memory usage information:" + e.Message);
                // Any failure, such as a bad XML value or a duplicate key, gives an empty result,
                // never a partial one.
                return new Dictionary<string, ulong>();
            }

            return dataMemoryUsage;
        }
    }
}
