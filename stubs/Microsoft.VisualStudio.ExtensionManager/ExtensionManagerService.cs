// Stand-in for the shell's extension manager service (outside code, not served by any registry):
// it keeps the extensions it is told about; every installed extension counts as enabled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.VisualStudio.ExtensionManager.Implementation
{
    public class ExtensionManagerService : SVsExtensionManager, IVsExtensionManager
    {
        private readonly List<IInstalledExtension> installed = new List<IInstalledExtension>();

        public ExtensionManagerService()
        {
            Current = this;
        }

        /// <summary>The service the host created last; the install dialog installs into it.</summary>
        public static ExtensionManagerService Current { get; private set; }

        /// <summary>Adds an extension, replacing an installed one with the same identifier.</summary>
        public void Install(IInstalledExtension extension)
        {
            lock (installed)
            {
                installed.RemoveAll(e => e.Header.Identifier == extension.Header.Identifier);
                installed.Add(extension);
                var added = extension as InstalledExtension;
                if (added != null && added.InstalledOn == null)
                    added.InstalledOn = DateTimeOffset.Now;
            }
        }

        public IEnumerable<IInstalledExtension> GetInstalledExtensions()
        {
            lock (installed)
                return installed.ToList();
        }

        public IInstalledExtension GetInstalledExtension(string identifier)
        {
            IInstalledExtension result;
            if (!TryGetInstalledExtension(identifier, out result))
                throw new ArgumentException("Extension '" + identifier + "' is not installed.", nameof(identifier));
            return result;
        }

        public bool TryGetInstalledExtension(string identifier, out IInstalledExtension result)
        {
            result = GetInstalledExtensions().FirstOrDefault(e => string.Equals(e.Header.Identifier, identifier, StringComparison.OrdinalIgnoreCase));
            return result != null;
        }

        public IEnumerable<IInstalledExtension> GetEnabledExtensions()
        {
            return GetInstalledExtensions();
        }

        public IEnumerable<IInstalledExtension> GetEnabledExtensions(string contentTypeName)
        {
            return GetEnabledExtensions().Where(e => e.Content.Any(c => c.ContentTypeName == contentTypeName)).ToList();
        }

        public IEnumerable<string> GetEnabledExtensionContentLocations(string contentTypeName)
        {
            return GetEnabledExtensions(contentTypeName)
                .SelectMany(e => e.Content.Where(c => c.ContentTypeName == contentTypeName)
                                          .Select(c => Path.Combine(e.InstallPath, c.RelativePath)))
                .ToList();
        }
    }

    public class InstalledExtension : IInstalledExtension
    {
        public InstalledExtension(ExtensionHeader header, string installPath)
        {
            Header = header;
            InstallPath = installPath;
        }

        public IExtensionHeader Header { get; private set; }

        public string InstallPath { get; private set; }

        public DateTimeOffset? InstalledOn { get; set; }

        public List<ExtensionContent> Content { get; } = new List<ExtensionContent>();

        public List<ExtensionRequirement> Targets { get; } = new List<ExtensionRequirement>();

        IEnumerable<IExtensionContent> IExtension.Content => Content;

        IEnumerable<IExtensionRequirement> IExtension.Targets => Targets;
    }

    public class ExtensionHeader : IExtensionHeader
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public Version Version { get; set; }
        public bool AllUsers { get; set; }
        public bool InstalledByMsi { get; set; }
        public bool SystemComponent { get; set; }
    }

    public class ExtensionContent : IExtensionContent
    {
        public ExtensionContent(string contentTypeName, string relativePath)
        {
            ContentTypeName = contentTypeName;
            RelativePath = relativePath;
        }

        public string ContentTypeName { get; private set; }
        public string RelativePath { get; private set; }
    }

    public class ExtensionRequirement : IExtensionRequirement
    {
        public ExtensionRequirement(string identifier, VersionRange versionRange)
        {
            Identifier = identifier;
            VersionRange = versionRange;
        }

        public string Identifier { get; private set; }
        public VersionRange VersionRange { get; private set; }
    }
}
