// Stand-in for the shell's extension manager contracts (outside code, not served by any registry):
// the service that lists the installed extensions, their headers, content items and targets.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.ExtensionManager
{
    /// <summary>Registration type of the extension manager service.</summary>
    [System.Runtime.InteropServices.Guid("5a6c6f0b-0b8e-4c4b-9d3a-7f1e2c3d4b5a")]
    public interface SVsExtensionManager
    {
    }

    public interface IVsExtensionManager
    {
        IEnumerable<IInstalledExtension> GetInstalledExtensions();

        /// <summary>Throws when no extension with that identifier is installed.</summary>
        IInstalledExtension GetInstalledExtension(string identifier);

        bool TryGetInstalledExtension(string identifier, out IInstalledExtension result);

        IEnumerable<IInstalledExtension> GetEnabledExtensions();

        /// <summary>Enabled extensions that carry content of the given type.</summary>
        IEnumerable<IInstalledExtension> GetEnabledExtensions(string contentTypeName);

        /// <summary>Full paths of the content items of the given type in enabled extensions.</summary>
        IEnumerable<string> GetEnabledExtensionContentLocations(string contentTypeName);
    }

    public interface IExtension
    {
        IExtensionHeader Header { get; }

        IEnumerable<IExtensionContent> Content { get; }

        IEnumerable<IExtensionRequirement> Targets { get; }
    }

    public interface IInstalledExtension : IExtension
    {
        string InstallPath { get; }

        /// <summary>When it was installed; null when not known.</summary>
        DateTimeOffset? InstalledOn { get; }
    }

    public interface IExtensionHeader
    {
        string Identifier { get; }

        string Name { get; }

        string Author { get; }

        Version Version { get; }

        bool AllUsers { get; }

        bool InstalledByMsi { get; }

        bool SystemComponent { get; }
    }

    public interface IExtensionContent
    {
        string ContentTypeName { get; }

        string RelativePath { get; }
    }

    /// <summary>A product (and its versions) that an extension installs into.</summary>
    public interface IExtensionRequirement
    {
        string Identifier { get; }

        VersionRange VersionRange { get; }
    }

    /// <summary>Versions from Minimum to Maximum; a null bound is open.</summary>
    public class VersionRange
    {
        public VersionRange(Version minimum, Version maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public Version Minimum { get; private set; }

        public Version Maximum { get; private set; }

        public bool Contains(Version version)
        {
            return version != null
                && (Minimum == null || version >= Minimum)
                && (Maximum == null || version <= Maximum);
        }
    }

    /// <summary>Contract of a provider that adds a page to the extension manager dialog.</summary>
    public interface IVsExtensionManagerDialogProvider
    {
    }
}
