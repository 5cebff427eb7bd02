/*
 * Holds a list of memory modules that can be read from XML with XmlSerializer and flattened into a
 * list of dictionaries, one per module, with the keys Start, Size, Type, Path and Args.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The additional memory modules of a tool, kept in a project as XML and handed to the tool
    /// as a property list.
    /// </summary>
    public class MemoryModules
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one starts with an empty
        /// list.
        /// </summary>
        public MemoryModules()
            : this(null)
        {
        }

        public MemoryModules(List<MemoryModule> modules)
        {
            // A null list becomes an empty one, so Modules is not null after construction,
            // although the setter can still store null.
            Modules = modules ?? new List<MemoryModule>();
        }

        public List<MemoryModule> Modules { get; set; }

        /// <summary>
        /// Returns a new object instead of filling this one, so the result must be cast to
        /// MemoryModules; malformed XML makes Deserialize throw InvalidOperationException.
        /// </summary>
        public object FromXmlString(string xml)
        {
            using (var reader = new StringReader(xml))
                return new XmlSerializer(typeof(MemoryModules)).Deserialize(reader);
        }

        public List<object> ToPropertyList()
        {
            var retval = new List<object>();
            foreach (MemoryModule module in Modules)
            {
                // Values are boxed as they are: Start and Size stay ulong, and the string entries
                // may be null.
                retval.Add(new Dictionary<string, object>
                {
                    { "Start", module.Start }, { "Size", module.Size }, { "Type", module.Type }, { "Path", module.Path }, { "Args", module.Args }
                });
            }
            return retval;
        }

        /// <summary>
        /// Public, with public get and set properties, so that XmlSerializer can read it.
        /// </summary>
        public class MemoryModule
        {
            public ulong Start { get; set; }
            public ulong Size { get; set; }
            public string Type { get; set; }
            public string Path { get; set; }
            public string Args { get; set; }
        }
    }
}
