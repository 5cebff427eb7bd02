using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The additional memory modules of a tool, each with its attributes, read from the project's XML.
    /// </summary>
    public class MemoryModules
    {
        public List<Dictionary<string, object>> Modules { get; private set; }

        public MemoryModules(List<Dictionary<string, object>> modules)
        {
            Modules = modules ?? new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// One module per child element of the root, its attributes by name.
        /// </summary>
        public object FromXmlString(string xml)
        {
            return new MemoryModules(XElement.Parse(xml).Elements()
                .Select(e => e.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value))
                .ToList());
        }

        public List<object> ToPropertyList()
        {
            return Modules.Cast<object>().ToList();
        }
    }
}
