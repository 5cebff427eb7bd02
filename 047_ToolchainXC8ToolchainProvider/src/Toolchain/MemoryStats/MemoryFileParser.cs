using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Toolchain.XC8ToolchainProvider.Toolchain.MemoryStats
{
    /// <summary>
    /// Used to hold the data memory usage, such as Amount used.
    /// </summary>
    public class DataMemoryUsage
    {
        /// <summary>
        /// Memory Type such as program/code : used for Flash, data : used for RAM
        /// </summary>
        public string memoryType;
        /// <summary>
        /// Memory Units like byte, bit.
        /// </summary>
        public string units;
        /// <summary>
        /// Length of memory size
        /// </summary>
        public int length;
        /// <summary>
        /// Used amount of memory
        /// </summary>
        public int used;
        /// <summary>
        /// Free amount of memory
        /// </summary>
        public int free;     
    }

    /// <summary>
    /// Reads each memory element of the XML report into one entry, keyed by its name attribute.
    /// </summary>
    public class MemoryFileParser
    {
        /// <summary>
        /// Parses the memory file (mem) file and returns the memory usage
        /// </summary>
        /// <param name="memoryFilePath"></param>
        /// <returns></returns>
        virtual public Dictionary<string, DataMemoryUsage> getDataMemoryUsageInformation(string memoryFilePath)
        {
            Dictionary<string, DataMemoryUsage> memoryUsageInformation = new Dictionary<string, DataMemoryUsage>();
            try
            {
                if (!File.Exists(memoryFilePath))
                {
                    // Thrown here and rethrown below, so callers must handle a missing file.
                    throw new FileNotFoundException(string.Format("File {0} not found",memoryFilePath));
                }
                var r = XElement.Load(memoryFilePath).Descendants("memory");
                memoryUsageInformation = (from obj in r
                                          select new DataMemoryUsage
                                          {
                                              // A missing attribute or child element throws a
                                              // NullReferenceException, and a non-integer value
                                              // throws a FormatException; either aborts the whole
                                              // parse.
                                              memoryType = obj.Attribute("name").Value,
                                              units = obj.Element("units").Value,
                                              length = Int32.Parse(obj.Element("length").Value),
                                              used = Int32.Parse(obj.Element("used").Value),
                                              free = Int32.Parse(obj.Element("free").Value)
                                          }).ToDictionary(value => value.memoryType);

            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the stack trace to this line.
                throw e;
            }
            return memoryUsageInformation;
        }
    }
}
