// The pack reader's services: devices, components and the repository with its updates from the pack server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

namespace TeltarexPackManagerWrapper
{
    /// <summary>
    /// Opens the pack repository: the folder that the PackRepoDir setting of the process names, else
    /// the packs folder beside the program.
    /// </summary>
    public class AtPackServiceFactory
    {
        internal const string RepositorySetting = "PackRepoDir";

        /// <summary>
        /// One repository is shared by every service this factory hands out. Locations, cache and
        /// web index changed through one service are seen by the others.
        /// </summary>
        private readonly PackRepository _repository;

        public AtPackServiceFactory()
        {
            string location = Environment.GetEnvironmentVariable(RepositorySetting);
            if (string.IsNullOrEmpty(location))
            {
                // An unset or empty PackRepoDir falls back to a packs folder next to this
                // assembly, found through its code base URI.
                location = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "packs");
            }
            _repository = new PackRepository(location);
        }

        public IPackDeviceProvider getPackDeviceService()
        {
            // Each call returns a new service object over the same repository.
            return new PackDeviceService(_repository);
        }

        public IComponentServiceProvider getComponentService()
        {
            return new ComponentService(_repository);
        }

        public IPackRepoProvider getPackRepoService()
        {
            return new PackRepoService(_repository);
        }
    }

    internal class PackDeviceService : IPackDeviceProvider
    {
        private readonly PackRepository _repository;

        public PackDeviceService(PackRepository repository)
        {
            _repository = repository;
        }

        public IEnumerable<IPack> getListOfPacks(string deviceName)
        {
            var service = new PackRepoService(_repository);
            // Finds the packs that hold the device, matching its name ignoring case. Pack names
            // are made distinct with an exact comparison, and each one becomes an IPack with its
            // installed and web-listed versions.
            return _repository.Packs.Where(p => p.Devices.Any(d => string.Equals(d.Name, deviceName, StringComparison.OrdinalIgnoreCase)))
                .Select(p => p.Name).Distinct().Select(service.GetPack).ToList();
        }

        public IDevice getDeviceFromFixedPackVersion(string deviceName, string packName, string packVersion)
        {
            var contexts = new PackContextList();
            contexts.addFixedContext(packName, packVersion);
            // Only packs named packName are searched, among those SelectPacks picks under a
            // context list holding this one pack and version. The result is null when none of them
            // has the device.
            return _repository.FindDevice(deviceName, _repository.SelectPacks(contexts).Where(p => string.Equals(p.Name, packName, StringComparison.OrdinalIgnoreCase)));
        }

        public IDevice getDeviceFromLatestPackVersion(string deviceName)
        {
            // Searches the newest version of every pack, and the first pack with the device wins.
            return _repository.FindDevice(deviceName, _repository.SelectPacks(null));
        }

        public IEnumerable<IDevice> getDeviceList(string packName, string packVersion, string vendor)
        {
            // The version must equal packVersion exactly as a string, unlike SelectPacks, which
            // compares parsed versions. A null or empty vendor matches any vendor.
            return _repository.Packs.Where(p => string.Equals(p.Name, packName, StringComparison.OrdinalIgnoreCase) && p.Version == packVersion
                && (string.IsNullOrEmpty(vendor) || string.Equals(p.Vendor, vendor, StringComparison.OrdinalIgnoreCase)))
                .SelectMany(p => p.Devices).ToList<IDevice>();
        }

        public IEnumerable<IDevice> getDeviceListFromFixedPackVersion(string packName, string packVersion)
        {
            return getDeviceList(packName, packVersion, null);
        }

        public IEnumerable<IDevice> getDeviceListFromLatestPackVersion()
        {
            // Devices of the newest version of each pack.
            return _repository.SelectPacks(null).SelectMany(p => p.Devices).ToList<IDevice>();
        }
    }

    internal class ComponentService : IComponentServiceProvider
    {
        private readonly PackRepository _repository;

        public ComponentService(PackRepository repository)
        {
            _repository = repository;
        }

        private ResolutionContext Context(ComponentQuery query, IEnumerable<InstalledPack> packs)
        {
            // The packs are materialized first, so the lazy selection of SelectPacks runs once for
            // the context.
            return new ResolutionContext(_repository, query, packs.ToList());
        }

        public bool HasAllComponentsResolved(IComponent component)
        {
            // True exactly when GetErrors is empty, that is, when the status is ePackFound.
            return !GetErrors(component).Any();
        }

        /// <summary>
        /// The component's files and those of the components it depends on, each file once.
        /// </summary>
        public IEnumerable<IFile> GetFilesIncludingDependentComponents(IComponent component)
        {
            var files = new List<IFile>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A breadth-first walk from the component: its own files come first, then those of its
            // dependents, level by level.
            var pending = new Queue<IComponent>(new[] { component });
            var visited = new HashSet<string>();
            while (pending.Count > 0)
            {
                var next = pending.Dequeue();
                // The key is the pack name with class, group, sub and variant, so a component
                // reached along two paths, or through a cycle, is expanded once. If A depends on B
                // and C, and both depend on D, D is queued twice and skipped the second time.
                if (!visited.Add(next.PackName + "|" + next.CClass + "|" + next.CGroup + "|" + next.CSub + "|" + next.CVariant))
                {
                    continue;
                }
                // A file already taken, compared by absolute path ignoring case, is left out, so
                // the first component to reach it keeps it.
                files.AddRange(next.Files.Where(f => seen.Add(f.AbsolutePath)));
                foreach (var dependent in next.DependentComponents)
                {
                    pending.Enqueue(dependent);
                }
            }
            return files;
        }

        public IEnumerable<string> GetErrors(IComponent component)
        {
            // Any status other than ePackFound gives one message: vendor:class:group followed by
            // the status name.
            return component.Status == ResolutionStatus.ePackFound ? Enumerable.Empty<string>()
                : new[] { string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2} is {3}", component.CVendor, component.CClass, component.CGroup, component.Status) };
        }

        public IEnumerable<IComponent> GetComponentsFromAllPackVersions(ComponentQuery queryAttribute)
        {
            // Searches every installed version of every pack, not one version per pack.
            return Context(queryAttribute, _repository.Packs).FindComponents().ToList<IComponent>();
        }

        public IEnumerable<IComponent> GetComponentsFromFixedPackVersions(ComponentQuery queryAttribute, PackContextList packContextList)
        {
            // Uses the packs as SelectPacks picks them under the given contexts.
            return Context(queryAttribute, _repository.SelectPacks(packContextList)).FindComponents().ToList<IComponent>();
        }

        public IEnumerable<IComponent> GetComponentsFromLatestPackVersions(ComponentQuery queryAttribute)
        {
            return Context(queryAttribute, _repository.SelectPacks(null)).FindComponents().ToList<IComponent>();
        }

        public IComponent ResolveComponentFromFixedPackVersions(ComponentQuery queryAttribute, PackContextList versioncontext)
        {
            return Context(queryAttribute, _repository.SelectPacks(versioncontext)).Resolve();
        }

        public IComponent ResolveComponentFromLatestPackVersions(ComponentQuery queryAttribute)
        {
            return Context(queryAttribute, _repository.SelectPacks(null)).Resolve();
        }
    }

    /// <summary>
    /// The installed packs, and the packs that the index of their pack server (url + index.pidx) lists.
    /// </summary>
    internal class PackRepoService : IPackRepoProvider
    {
        private const string IndexFileName = "index.pidx";

        private readonly PackRepository _repository;

        public PackRepoService(PackRepository repository)
        {
            _repository = repository;
        }

        public void AddRepositoryLocation(string location)
        {
            _repository.Locations.Add(location);
            // ResetCache makes the next read of Packs rescan, even when the new location adds no
            // description files.
            _repository.ResetCache();
        }

        public void RemoveRepositoryLocation(string location)
        {
            // List.Remove drops only the first equal entry.
            _repository.Locations.Remove(location);
            _repository.ResetCache();
        }

        public IList<string> GetRepositoryLocations()
        {
            // Returns a copy, so the caller cannot change the locations through it.
            return _repository.Locations.ToList();
        }

        public void ClearRepositoryLocationList()
        {
            _repository.Locations.Clear();
            // After this, Packs is empty until a location is added; DefaultLocation is kept.
            _repository.ResetCache();
        }

        public void ResetCache()
        {
            _repository.ResetCache();
        }

        public IEnumerable<IPack> getInstalledPacks()
        {
            // Names are made distinct ignoring case, which matches the grouping in SelectPacks.
            return _repository.Packs.Select(p => p.Name).Distinct(StringComparer.OrdinalIgnoreCase).Select(GetPack).ToList();
        }

        public void installPack(IList<string> packfilepaths, ref IList<string> logfilepaths, string repolocation)
        {
            // The call always throws, and logfilepaths is left unchanged.
            throw new NotSupportedException("Packs are installed by the pack manager program.");
        }

        public void uninstallPack(IList<string> pdscfilepaths, ref IList<string> logfilepaths)
        {
            throw new NotSupportedException("Packs are removed by the pack manager program.");
        }

        public string getDefaultRepositoryLocation()
        {
            // Throws instead of returning a folder that does not exist, such as one named by
            // PackRepoDir that is missing.
            if (!Directory.Exists(_repository.DefaultLocation))
            {
                throw new DirectoryNotFoundException("Pack repository not found: " + _repository.DefaultLocation);
            }
            return _repository.DefaultLocation;
        }

        public PackSummaryInfo PeekPackInfoFromPackFile(string packfilepath)
        {
            // The file is loaded as a pack description, devices included, without being added to
            // the repository.
            var pack = new InstalledPack(packfilepath);
            return new PackSummaryInfo { PackName = pack.Name, Vendor = pack.Vendor, Version = pack.Version };
        }

        /// <summary>
        /// Reads the index of every pack server that the installed packs name, and marks each listed
        /// pack as an update, a new pack or current.
        /// </summary>
        public IEnumerable<IPack> GetPackUpdatesFromRemote(bool checkForUpdates, out string lastUpdatedDate)
        {
            if (checkForUpdates)
            {
                var index = new List<XElement>();
                using (var client = new WebClient())
                {
                    // Reads one index per distinct server URL among the installed packs. A
                    // trailing '/' is trimmed before index.pidx is appended, so base/ gives
                    // base/index.pidx.
                    foreach (string url in _repository.Packs.Select(p => p.Url).Where(u => !string.IsNullOrEmpty(u)).Distinct())
                    {
                        // Every pdsc element at any depth of the index is kept. A failed download
                        // or parse throws out of the method before WebIndex is replaced, so the
                        // previous index stays.
                        index.AddRange(XElement.Parse(client.DownloadString(url.TrimEnd('/') + "/" + IndexFileName)).Descendants("pdsc"));
                    }
                }
                // Replaced only after every server has been read.
                _repository.WebIndex = index;
            }
            // Set to the current local time on every call, including when checkForUpdates is false
            // and the stored index is reused.
            lastUpdatedDate = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            // Produces one IPack per pack name the index lists, ignoring case.
            return _repository.WebIndex.Select(e => (string)e.Attribute("name")).Distinct(StringComparer.OrdinalIgnoreCase).Select(GetPack).ToList();
        }

        public string GetAtPackProperties(PackProperties reqProp)
        {
            switch (reqProp)
            {
                case PackProperties.RepositoryLocation:
                    return _repository.DefaultLocation;
                default:
                    // Any property other than RepositoryLocation yields the installed packs'
                    // distinct server URLs joined by ';'.
                    return string.Join(";", _repository.Packs.Select(p => p.Url).Where(u => !string.IsNullOrEmpty(u)).Distinct());
            }
        }

        public IPack GetPack(string packname)
        {
            // Installed versions come from the scanned descriptions, and web versions from the
            // last stored index; either list may be empty.
            var installed = _repository.Packs.Where(p => string.Equals(p.Name, packname, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Version).ToList();
            var web = _repository.WebIndex.Where(e => string.Equals((string)e.Attribute("name"), packname, StringComparison.OrdinalIgnoreCase))
                .Select(e => (string)e.Attribute("version")).ToList();
            return new Pack(packname, installed, web);
        }

        private class Pack : IPack
        {
            private readonly List<string> _installed;
            private readonly List<string> _web;

            public Pack(string name, List<string> installed, List<string> web)
            {
                PackName = name;
                _installed = installed;
                _web = web;
            }

            public string PackName { get; private set; }

            public string LatestVersionOnWeb
            {
                // The highest parsed version among the web entries, or empty when the index lists
                // none.
                get { return _web.OrderByDescending(PackRepository.ParseVersion).FirstOrDefault() ?? string.Empty; }
            }

            public PackUpdateStatus UpdateStatus
            {
                get
                {
                    // A pack the index does not list reports no update, even when it is installed.
                    if (!_web.Any())
                    {
                        return PackUpdateStatus.NO_UPDATE;
                    }
                    if (!_installed.Any())
                    {
                        return PackUpdateStatus.NEW_PACK;
                    }
                    // Compares parsed versions. With web versions 1.2.0 and 1.3.0, an installed
                    // 1.2.0 gives an update, while an installed 1.3.0 gives none.
                    return PackRepository.ParseVersion(LatestVersionOnWeb) > _installed.Max(PackRepository.ParseVersion)
                        ? PackUpdateStatus.UPDATE_AVAILABE : PackUpdateStatus.NO_UPDATE;
                }
            }

            /// <summary>
            /// The installed and the web releases, newest first; a web release older than every
            /// installed one is an old release that is not installed.
            /// </summary>
            public IEnumerable<PackRelease> getReleases()
            {
                // Null when nothing is installed, in which case no web release counts as old.
                var newestInstalled = _installed.Any() ? _installed.Max(PackRepository.ParseVersion) : null;
                // Union removes identical version strings, so a version that is both installed and
                // listed appears once. With installed 1.2.0 and web 1.1.0 and 1.3.0, the result is
                // 1.3.0 not installed, 1.2.0 installed, and 1.1.0 old and not installed.
                return _installed.Union(_web).OrderByDescending(PackRepository.ParseVersion).Select(v => new PackRelease
                {
                    ReleaseDetails = new ReleaseDetails { Version = new PackVersion { VersionStr = v } },
                    InstallStatus = _installed.Contains(v) ? InstallationStatus.ALREADY_INSTALLED
                        : newestInstalled != null && PackRepository.ParseVersion(v) < newestInstalled ? InstallationStatus.OLDVERSIONNOT_INSTALLED
                        : InstallationStatus.NOT_INSTALLED
                }).ToList();
            }
        }
    }
}
