// Reads the pack description files (*.pdsc) of a pack repository folder: packs, devices, conditions and components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TeltarexPackManagerWrapper
{
    /// <summary>
    /// One installed pack version: &lt;repository&gt;/&lt;vendor&gt;/&lt;name&gt;/&lt;version&gt;/&lt;vendor&gt;.&lt;name&gt;.pdsc.
    /// </summary>
    internal class InstalledPack
    {
        /// <summary>
        /// Loads the whole description once, and all later queries on the pack read this in-memory
        /// tree. Edits to the file are seen only when PackRepository builds the pack again.
        /// </summary>
        public InstalledPack(string pdscPath)
        {
            PdscPath = pdscPath;
            Root = XElement.Load(pdscPath);
            Folder = Path.GetDirectoryName(pdscPath);
            Vendor = (string)Root.Element("vendor");
            Name = (string)Root.Element("name");
            Url = (string)Root.Element("url");
            var release = Root.Elements("releases").Elements("release").FirstOrDefault();
            // The first release element gives the version. Without one, the version folder's name
            // is used, so a description inside a folder named 1.4.0 yields "1.4.0".
            Version = release != null ? (string)release.Attribute("version") : Path.GetFileName(Folder);
            // Devices are created once here, so each PackDevice keeps referring to this pack and
            // its tree.
            Devices = ReadDevices().ToList();
        }

        public string PdscPath { get; private set; }
        public string Folder { get; private set; }
        public XElement Root { get; private set; }
        public string Vendor { get; private set; }
        public string Name { get; private set; }
        public string Version { get; private set; }
        public string Url { get; private set; }
        public List<PackDevice> Devices { get; private set; }

        public XElement GetCondition(string id)
        {
            // Null when no condition has that id; with duplicate ids, the first one wins.
            return Root.Elements("conditions").Elements("condition").FirstOrDefault(c => (string)c.Attribute("id") == id);
        }

        public IEnumerable<XElement> Components
        {
            // Uses Descendants rather than Elements, so components nested deeper below the
            // components element are included.
            get { return Root.Elements("components").Descendants("component"); }
        }

        private IEnumerable<PackDevice> ReadDevices()
        {
            // Descendants finds devices at any depth below devices, including inside family and
            // sub-family elements, which PackDevice then treats as its ancestors.
            return Root.Elements("devices").Descendants("device").Select(d => new PackDevice(this, d));
        }
    }

    /// <summary>
    /// The installed packs of the repository folders, read once until the cache is reset.
    /// </summary>
    internal class PackRepository
    {
        /// <summary>
        /// Null until the first read and after ResetCache; otherwise it holds the packs built for
        /// _signature.
        /// </summary>
        private List<InstalledPack> _packs;
        private string _signature;

        public PackRepository(string defaultLocation)
        {
            DefaultLocation = defaultLocation;
            Locations = new List<string> { defaultLocation };
        }

        public string DefaultLocation { get; private set; }

        /// <summary>
        /// The packs that the pack servers' indexes listed at the last check.
        /// </summary>
        public List<XElement> WebIndex { get; set; } = new List<XElement>();

        public List<string> Locations { get; private set; }

        /// <summary>
        /// Read again when a pack description is installed, removed or changed.
        /// </summary>
        public List<InstalledPack> Packs
        {
            get
            {
                // Every access rescans all existing locations for description files at any depth.
                // Locations that do not exist are skipped.
                var files = Locations.Where(Directory.Exists)
                    .SelectMany(l => Directory.GetFiles(l, "*.pdsc", SearchOption.AllDirectories)).ToList();
                // The signature lists each file with its last write time. Adding, removing or
                // saving a description changes it, and every pack is rebuilt on the next access.
                string signature = string.Join("|", files.Select(f => f + "@" + File.GetLastWriteTimeUtc(f).Ticks));
                if (_packs == null || signature != _signature)
                {
                    _packs = files.Select(p => new InstalledPack(p)).ToList();
                    _signature = signature;
                }
                return _packs;
            }
        }

        public void ResetCache()
        {
            // Forces the next read of Packs to rebuild even when the signature is unchanged.
            _packs = null;
        }

        /// <summary>
        /// The newest installed version of each pack, or the version a context names for it.
        /// </summary>
        public IEnumerable<InstalledPack> SelectPacks(PackContextList contexts)
        {
            foreach (var group in Packs.GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase))
            {
                // Without contexts, every pack takes its newest version.
                string fixedVersion = contexts == null ? null : contexts.GetFixedVersion(group.Key);
                // Versions are compared after ParseVersion, so a fixed "1.2.3" also selects an
                // installed "1.2.3-rc". When no installed version matches, that pack name yields
                // nothing. Grouping is by name alone, ignoring case.
                var pack = fixedVersion != null
                    ? group.FirstOrDefault(p => ParseVersion(p.Version) == ParseVersion(fixedVersion))
                    : group.OrderByDescending(p => ParseVersion(p.Version)).First();
                if (pack != null)
                {
                    yield return pack;
                }
            }
        }

        public PackDevice FindDevice(string deviceName, IEnumerable<InstalledPack> packs)
        {
            // Returns the first device whose name matches ignoring case, in the order of the given
            // packs, or null when none does.
            return packs.SelectMany(p => p.Devices).FirstOrDefault(d => string.Equals(d.Name, deviceName, StringComparison.OrdinalIgnoreCase));
        }

        public static Version ParseVersion(string version)
        {
            Version parsed;
            // Keeps the leading one to four dot-separated numbers: "2.1.0-beta" gives 2.1.0, and a
            // lone "3" becomes "3.0" because Version needs two parts. Text without a leading
            // digit, null included, becomes ".0", which fails to parse and yields 0.0.
            var match = Regex.Match(version ?? string.Empty, @"^\d+(\.\d+){0,3}");
            string text = match.Value.Contains(".") ? match.Value : match.Value + ".0";
            return Version.TryParse(text, out parsed) ? parsed : new Version(0, 0);
        }

        /// <summary>
        /// Wildcard match of pack attribute values: '*' any text, '?' one character, case ignored.
        /// </summary>
        public static bool Matches(string pattern, string value)
        {
            if (value == null)
            {
                return false;
            }
            // Escaping first keeps every other character literal, and only the escaped * and ? are
            // turned back into wildcards. So "AB*" becomes ^AB.*$ and "A?C" becomes ^A.C$.
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase);
        }
    }
}
