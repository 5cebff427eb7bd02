// Components of the pack descriptions as a query selects them: identity, conditions, files and dependencies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TeltarexPackManagerWrapper
{
    /// <summary>
    /// What a query resolves against: the packs in reach and the device and toolchain it names.
    /// </summary>
    internal class ResolutionContext
    {
        /// <summary>
        /// Finds and resolves components of installed packs against a ComponentQuery. A
        /// ResolutionContext ties the query to a repository and a list of packs, and looks the
        /// queried device up once. FindComponents scans matching packs, wraps each component
        /// element in a new PackComponent, and keeps those whose identity matches and whose
        /// condition holds for the query's device and toolchain. PackComponent reads values from
        /// its XML element on demand and returns to its context to filter files and to resolve
        /// dependencies in new contexts over the same packs.
        /// </summary>
        private static readonly string[] ComponentAttributes = { "Cvendor", "Cclass", "Cgroup", "Csub", "Cvariant", "Cversion", "Capiversion", "Cbundle" };

        /// <summary>
        /// Parallel to ComponentAttributes: index i pairs a pack attribute name with its query
        /// attribute, and the values array in FindComponents uses the same order, so the three must
        /// change together.
        /// </summary>
        private static readonly QueryAttribute[] ComponentQueryAttributes =
        {
            QueryAttribute.eCVendor, QueryAttribute.eCClass, QueryAttribute.eCGroup, QueryAttribute.eCSub,
            QueryAttribute.eCVariant, QueryAttribute.eCVersion, QueryAttribute.eCApiVersion, QueryAttribute.eCBundle
        };

        public ResolutionContext(PackRepository repository, ComponentQuery query, List<InstalledPack> packs)
        {
            Repository = repository;
            Query = query;
            Packs = packs;
            string deviceName = query.Get(QueryAttribute.eDevice);
            // The device is looked up once here; binding eDevice on the query afterwards changes
            // Dname checks, which read the query, but not Device.
            Device = deviceName == null ? null : repository.FindDevice(deviceName, packs);
        }

        public PackRepository Repository { get; private set; }
        public ComponentQuery Query { get; private set; }
        public List<InstalledPack> Packs { get; private set; }
        public PackDevice Device { get; private set; }

        public List<PackComponent> FindComponents()
        {
            return FindComponents(Query);
        }

        public List<PackComponent> FindComponents(ComponentQuery query)
        {
            var found = new List<PackComponent>();
            foreach (var pack in Packs)
            {
                // An unbound pack name or version lets every pack through.
                if (!Bound(query, QueryAttribute.ePackName, pack.Name) || !Bound(query, QueryAttribute.ePackVersion, pack.Version))
                {
                    continue;
                }
                // New wrapper objects are made on every call, so the Status that Resolve sets
                // lives only on the objects of that call.
                foreach (var component in pack.Components.Select(c => new PackComponent(this, pack, c)))
                {
                    // CVendor and CVersion fall back to the pack's vendor and version, e.g. a
                    // component without Cversion in pack version 1.2.0 matches eCVersion "1.2.0".
                    string[] values = { component.CVendor, component.CClass, component.CGroup, component.CSub, component.CVariant, component.CVersion, component.CApiVersion, component.CBundle };
                    bool identity = ComponentQueryAttributes.Select((a, i) => Bound(query, a, values[i])).All(b => b);
                    string condition = component.ReferenceConditionID;
                    // A bound eCondition is compared with the component's condition id, so a
                    // component without one fails it. The condition itself is checked with an
                    // empty visited set for each component.
                    if (identity && Bound(query, QueryAttribute.eCondition, condition) && IsConditionMet(pack, condition, new HashSet<string>()))
                    {
                        found.Add(component);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// The newest version of the component; several packs holding it leave it unresolved.
        /// </summary>
        public PackComponent Resolve()
        {
            var found = FindComponents();
            if (!found.Any())
            {
                return null;
            }
            // OrderByDescending is stable, so among equal parsed versions the first match wins,
            // i.e. the one from the earliest pack in Packs.
            var best = found.OrderByDescending(c => PackRepository.ParseVersion(c.CVersion)).First();
            // Matches from several pack names still return the best one, only flagged. E.g.
            // Cversion 1.0 in pack A and 2.0 in pack B returns B's component as
            // eMultiplePacksFound, while hits in two versions of one pack stay ePackFound.
            if (found.Select(c => c.PackName).Distinct(StringComparer.OrdinalIgnoreCase).Count() > 1)
            {
                best.Status = ResolutionStatus.eMultiplePacksFound;
            }
            return best;
        }

        private static bool Bound(ComponentQuery query, QueryAttribute attribute, string value)
        {
            string bound = query.Get(attribute);
            // An unbound attribute matches anything; a bound one matches ignoring case and fails
            // against a null value.
            return bound == null || string.Equals(bound, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Every require entry holds, one accept entry holds if there is any, and no deny entry holds.
        /// </summary>
        public bool IsConditionMet(InstalledPack pack, string conditionId, HashSet<string> visited)
        {
            if (string.IsNullOrEmpty(conditionId))
            {
                return true;
            }
            var condition = pack.GetCondition(conditionId);
            // An unknown id fails, while an id already on the current path counts as met, which
            // ends a cycle of conditions instead of recursing without end.
            if (condition == null || !visited.Add(conditionId))
            {
                return condition != null;
            }
            var accepts = condition.Elements("accept").ToList();
            // For example, require A, accept B, accept C and deny D is met when A holds, B or C
            // holds, and D does not. With no accept entries the accept test passes, and the three
            // tests short-circuit from left to right.
            bool met = condition.Elements("require").All(e => Holds(pack, e, visited))
                && (!accepts.Any() || accepts.Any(e => Holds(pack, e, visited)))
                && !condition.Elements("deny").Any(e => Holds(pack, e, visited));
            // Removing the id after evaluation makes visited track only the current path, so a
            // condition shared by two sibling entries is evaluated for each.
            visited.Remove(conditionId);
            return met;
        }

        /// <summary>
        /// A device or toolchain attribute holds when the query names no device or toolchain;
        /// a component attribute names a dependency and holds.
        /// </summary>
        private bool Holds(InstalledPack pack, XElement entry, HashSet<string> visited)
        {
            // All attributes of one entry must hold together. Attributes not handled below, such
            // as Cclass, are passed over, so a component requirement by itself holds.
            foreach (var attribute in entry.Attributes())
            {
                string name = attribute.Name.LocalName;
                string value = attribute.Value;
                switch (name)
                {
                    case "condition":
                        if (!IsConditionMet(pack, value, visited)) return false;
                        break;
                    case "Tcompiler":
                        string toolchain = Query.Get(QueryAttribute.eCType);
                        // A toolchain is checked only when the query binds eCType, and the entry's
                        // value goes first to PackRepository.Matches.
                        if (toolchain != null && !PackRepository.Matches(value, toolchain)) return false;
                        break;
                    case "Dname":
                    case "Dfamily":
                    case "DsubFamily":
                    case "Dvendor":
                    case "Dcore":
                        string deviceValue = DeviceAttribute(name);
                        // Checked only when the query names a device; if that device was not
                        // found, every attribute except Dname reads as null.
                        if (Query.Get(QueryAttribute.eDevice) != null && !PackRepository.Matches(value, deviceValue)) return false;
                        break;
                }
            }
            return true;
        }

        private string DeviceAttribute(string name)
        {
            // Dname comes from the query text itself, so it is compared even when no device was
            // found; Dcore uses only the first processor.
            if (name == "Dname")
            {
                return Query.Get(QueryAttribute.eDevice);
            }
            if (Device == null)
            {
                return null;
            }
            if (name == "Dcore")
            {
                var processor = Device.GetProccessorList().FirstOrDefault();
                return processor == null ? null : processor.Core;
            }
            return Device.Inherited(name);
        }

        /// <summary>
        /// The components that a component's condition requires, as queries in this context.
        /// </summary>
        public IEnumerable<ComponentQuery> DependencyQueries(InstalledPack pack, string conditionId, HashSet<string> visited)
        {
            // Unlike IsConditionMet, ids stay in visited, so a condition reached twice in one
            // enumeration yields its queries once. As a lazy iterator it touches nothing, visited
            // included, until the result is enumerated.
            var condition = string.IsNullOrEmpty(conditionId) ? null : pack.GetCondition(conditionId);
            if (condition == null || !visited.Add(conditionId))
            {
                yield break;
            }
            foreach (var require in condition.Elements("require"))
            {
                // Only require entries naming a Cclass become queries. Absent identity attributes
                // bind null and so stay unbound, and the outer query's device and toolchain are
                // carried over so the dependency is resolved for the same target.
                if (require.Attribute("Cclass") != null)
                {
                    var query = new ComponentQuery();
                    for (int i = 0; i < ComponentAttributes.Length; i++)
                    {
                        query.Bind(ComponentQueryAttributes[i], (string)require.Attribute(ComponentAttributes[i]));
                    }
                    query.Bind(QueryAttribute.eDevice, Query.Get(QueryAttribute.eDevice));
                    query.Bind(QueryAttribute.eCType, Query.Get(QueryAttribute.eCType));
                    yield return query;
                }
                // The entry's own condition is followed whether or not the entry named a
                // component, gathering requirements from nested conditions.
                foreach (var nested in DependencyQueries(pack, (string)require.Attribute("condition"), visited))
                {
                    yield return nested;
                }
            }
        }
    }

    internal class PackComponent : IComponent
    {
        private readonly ResolutionContext _context;
        private readonly InstalledPack _pack;
        private readonly XElement _component;

        public PackComponent(ResolutionContext context, InstalledPack pack, XElement component)
        {
            _context = context;
            _pack = pack;
            _component = component;
            // Starts as found; only Resolve changes it.
            Status = ResolutionStatus.ePackFound;
        }

        public string CApiVersion { get { return (string)_component.Attribute("Capiversion"); } }
        public string CBundle { get { return (string)_component.Attribute("Cbundle"); } }
        public string CClass { get { return (string)_component.Attribute("Cclass"); } }
        public string CGroup { get { return (string)_component.Attribute("Cgroup"); } }
        public string CSub { get { return (string)_component.Attribute("Csub"); } }
        public string CVariant { get { return (string)_component.Attribute("Cvariant"); } }
        public string CVendor { get { return (string)_component.Attribute("Cvendor") ?? _pack.Vendor; } }
        public string CVersion { get { return (string)_component.Attribute("Cversion") ?? _pack.Version; } }
        public string Description { get { return (string)_component.Element("description"); } }
        public string PackName { get { return _pack.Name; } }
        public string PackVersion { get { return _pack.Version; } }
        public string ReferenceConditionID { get { return (string)_component.Attribute("condition"); } }
        public string PaackPath { get { return _pack.PdscPath; } }
        public ResolutionStatus Status { get; set; }

        public IEnumerable<IComponent> DependentComponents
        {
            get
            {
                // Re-resolved on every read: each requirement resolves to its newest match in the
                // same packs, and requirements with no match are left out.
                return _context.DependencyQueries(_pack, ReferenceConditionID, new HashSet<string>())
                    .Select(q => new ResolutionContext(_context.Repository, q, _context.Packs).Resolve())
                    .Where(c => c != null).ToList();
            }
        }

        /// <summary>
        /// The component's files whose conditions the device and toolchain meet.
        /// </summary>
        public IEnumerable<IFile> Files
        {
            get
            {
                // A file without a condition is always listed, and each file's condition is
                // checked with a fresh visited set.
                return _component.Elements("files").Elements("file")
                    .Where(f => _context.IsConditionMet(_pack, (string)f.Attribute("condition"), new HashSet<string>()))
                    .Select(f => new PackFile(_pack, f)).ToList();
            }
        }

        public IEnumerable<string> RTEComponents
        {
            get
            {
                var text = (string)_component.Element("RTE_Components_h");
                // Trimming removes the '\r' of Windows line ends and blank lines are dropped, so
                // "#define A\r\n\r\n#define B" gives two lines.
                return text == null ? Enumerable.Empty<string>()
                    : text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            }
        }

        /// <summary>
        /// True when the queried device lists the component in one of its project kinds.
        /// </summary>
        public bool IsComponentInAtProject
        {
            get
            {
                // Only class, group and sub are compared, ignoring case. A project entry without a
                // group or sub accepts any, and vendor, variant and version are not compared.
                return _context.Device != null && _context.Device.GetAtProjectList().SelectMany(p => p.ComponentList).Any(a =>
                    string.Equals(a.CClass, CClass, StringComparison.OrdinalIgnoreCase) &&
                    (a.CGroup == null || string.Equals(a.CGroup, CGroup, StringComparison.OrdinalIgnoreCase)) &&
                    (a.CSub == null || string.Equals(a.CSub, CSub, StringComparison.OrdinalIgnoreCase)));
            }
        }
    }

    internal class PackFile : IFile
    {
        private readonly InstalledPack _pack;
        private readonly XElement _file;

        public PackFile(InstalledPack pack, XElement file)
        {
            _pack = pack;
            _file = file;
        }

        /// <summary>
        /// Name is taken relative to the pack's folder and normalised, so "src/../inc/a.h" resolves
        /// to inc/a.h under that folder.
        /// </summary>
        public string AbsolutePath { get { return Path.GetFullPath(Path.Combine(_pack.Folder, Name)); } }
        public string Attribute { get { return (string)_file.Attribute("attr"); } }
        public string Category { get { return (string)_file.Attribute("category"); } }
        public string Condition { get { return (string)_file.Attribute("condition"); } }
        public string FileVersion { get { return (string)_file.Attribute("version"); } }
        public string Name { get { return (string)_file.Attribute("name"); } }
        public string Select { get { return (string)_file.Attribute("select"); } }
        public string Src { get { return (string)_file.Attribute("src"); } }
    }
}
