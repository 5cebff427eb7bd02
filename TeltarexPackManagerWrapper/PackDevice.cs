// A device of a pack description: its entries on the device, sub-family and family, and the memories of its device description.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TeltarexPackManagerWrapper
{
    /// <summary>
    /// Wraps one device element of a loaded pack description. Every list it returns is read afresh
    /// from that XML on each call and made into a list with ToList, so callers get a snapshot.
    /// </summary>
    internal class PackDevice : IDevice
    {
        private readonly InstalledPack _pack;
        /// <summary>
        /// The device element itself. Its parent elements are the sub-family and family whose
        /// attributes and entries the device inherits.
        /// </summary>
        private readonly XElement _device;

        public PackDevice(InstalledPack pack, XElement device)
        {
            _pack = pack;
            _device = device;
        }

        public InstalledPack Pack { get { return _pack; } }

        /// <summary>
        /// Read from the device element only, unlike the names below. It is null when the attribute
        /// is absent.
        /// </summary>
        public string Name { get { return (string)_device.Attribute("Dname"); } }

        public string FamilyName { get { return Inherited("Dfamily"); } }

        public string SubFamilyName { get { return Inherited("DsubFamily"); } }

        public string Vendor { get { return Inherited("Dvendor"); } }

        public string PackPath { get { return _pack.PdscPath; } }

        /// <summary>
        /// An attribute set on the device or on its sub-family or family.
        /// </summary>
        public string Inherited(string attribute)
        {
            // Walks upward from the device, so the nearest element that sets the attribute wins.
            // For example, a device without Dvendor under a family with Dvendor set takes the
            // family's value. The result is null when no element up to the root sets the
            // attribute.
            return _device.AncestorsAndSelf().Select(e => (string)e.Attribute(attribute)).FirstOrDefault(v => v != null);
        }

        /// <summary>
        /// Entries of the device first, then those of its sub-family and family.
        /// </summary>
        private IEnumerable<XElement> Entries(string name)
        {
            // TakeWhile stops at the devices element, so entries of the devices element or the
            // pack root are not picked up. The device's own entries come first, then its
            // sub-family's, then its family's.
            return _device.AncestorsAndSelf().TakeWhile(e => e.Name != "devices").SelectMany(e => e.Elements(name));
        }

        public IEnumerable<AtMemory> GetAtMemoryList()
        {
            // Each device description file that exists is loaded on every call, and its
            // memory-segment elements become memories. Missing files are skipped silently. A
            // missing mirror-mask becomes an empty string, and a missing external flag becomes
            // "false".
            return GetAtdfList().Where(a => File.Exists(a.Name))
                .SelectMany(a => XElement.Load(a.Name).Descendants("memory-segment"))
                .Select(m => new AtMemory
                {
                    Name = (string)m.Attribute("name"),
                    Type = (string)m.Attribute("type"),
                    Start = (string)m.Attribute("start"),
                    Size = (string)m.Attribute("size"),
                    MirrorMask = (string)m.Attribute("mirror-mask") ?? string.Empty,
                    External = (string)m.Attribute("external") ?? "false"
                }).ToList();
        }

        public IEnumerable<AtProperty> GetAtPropertyList()
        {
            // Collects name/value pairs from the device and then its ancestors, so a name set at
            // both levels appears twice, with the device's entry first.
            return Entries("property").Select(p => new AtProperty { Name = (string)p.Attribute("name"), Value = (string)p.Attribute("value") }).ToList();
        }

        public IEnumerable<AtPrerequisite> GetAtPrerequisiteList()
        {
            // Each prerequisite entry is mapped attribute for attribute, and absent attributes
            // stay null.
            return Entries("prerequisite").Select(p => new AtPrerequisite
            {
                Component = (string)p.Attribute("component"),
                Context = (string)p.Attribute("context"),
                MsiGuid = (string)p.Attribute("msi"),
                VsixGuid = (string)p.Attribute("vsix"),
                PackName = (string)p.Attribute("pack"),
                ProcessorName = (string)p.Attribute("Pname"),
                Tcompiler = (string)p.Attribute("Tcompiler"),
                Version = (string)p.Attribute("version")
            }).ToList();
        }

        public IEnumerable<IProcessor> GetProccessorList()
        {
            // Only the first processor entry is used, so a processor on the device hides one on
            // its family. With no processor entry the list is empty. A missing Pname falls back to
            // the device name, and the vendor is the inherited one.
            return Entries("processor").Take(1).Select(p => new Processor
            {
                ProcessorName = (string)p.Attribute("Pname") ?? Name,
                Vendor = Vendor,
                Core = (string)p.Attribute("Dcore"),
                Endian = (string)p.Attribute("Dendian"),
                FPU = (string)p.Attribute("Dfpu"),
                MPU = (string)p.Attribute("Dmpu"),
                TZ = (string)p.Attribute("Dtz"),
                DSP = (string)p.Attribute("Ddsp"),
                Clock = (string)p.Attribute("Dclock")
            }).ToList<IProcessor>();
        }

        public IEnumerable<IBook> GetBookList()
        {
            return Entries("book").Select(b => new Book { Name = (string)b.Attribute("name"), Title = (string)b.Attribute("title") }).ToList<IBook>();
        }

        public IEnumerable<AtTool> GetAtToolList()
        {
            return Entries("tool").Select(t => new AtTool { Id = (string)t.Attribute("id") }).ToList();
        }

        public IEnumerable<AtAtdf> GetAtdfList()
        {
            // Atdf names are relative to the pack folder and are turned into absolute paths, which
            // GetAtMemoryList then loads. For folder P and name atdf/x.atdf, the result is the
            // full form of P/atdf/x.atdf.
            return Entries("atdf").Select(a => new AtAtdf { Name = Path.GetFullPath(Path.Combine(_pack.Folder, (string)a.Attribute("name"))) }).ToList();
        }

        public IEnumerable<AtProject> GetAtProjectList()
        {
            // Only component elements directly under each project entry are read.
            return Entries("project").Select(p => new AtProject
            {
                Name = (string)p.Attribute("name"),
                ComponentList = p.Elements("component").Select(c => new AtComponentAttribute
                {
                    CVendor = (string)c.Attribute("Cvendor"),
                    CClass = (string)c.Attribute("Cclass"),
                    CGroup = (string)c.Attribute("Cgroup"),
                    CSub = (string)c.Attribute("Csub"),
                    CVariant = (string)c.Attribute("Cvariant"),
                    CVersion = (string)c.Attribute("Cversion")
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// A plain holder filled by GetProccessorList.
        /// </summary>
        private class Processor : IProcessor
        {
            public string ProcessorName { get; set; }
            public string Vendor { get; set; }
            public string Core { get; set; }
            public string Endian { get; set; }
            public string FPU { get; set; }
            public string MPU { get; set; }
            public string TZ { get; set; }
            public string DSP { get; set; }
            public string Clock { get; set; }
        }

        private class Book : IBook
        {
            public string Name { get; set; }
            public string Title { get; set; }
        }
    }
}
