/*
 * Turns one installed extension into an about-dialog entry and keeps the registry of entries that
 * the dialog reads. The constructor looks for a "studio-version" content file of the extension
 * that also appears among the given enabled locations. If one is found, that XML file lists the
 * packages; otherwise the extension header alone becomes the single package. Both paths build the
 * Description text and hand a package list to a PackageInfoControl. PackageListElementEx adds help
 * and release fields, and InstalledComponentInfoRegistrar stores entries by name behind a lock.
 */
using System;
using System.Linq;
using System.Text;
using System.Security;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.PackageInfo;
using System.Xml.Linq;
using System.IO;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio;
using System.Windows.Controls;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrToolchainInfo;
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo
{
    public class InstalledComponentInfo : IInstalledComponentInfo
    {
        public InstalledComponentInfo(IInstalledExtension installedExtension, IEnumerable<string> studioVersions)
        {
            Name = installedExtension.Header.Name;
            var packageInfoControl = new PackageInfoControl();
            ComponentInfoControl = packageInfoControl;
            // The header line is shown in the control and also starts Description, which later
            // steps extend.
            packageInfoControl.TextComponent.Text = "Installed Packages: " + installedExtension.Header.Name + " - " + installedExtension.Header.Version.ToString();
            Description = packageInfoControl.TextComponent.Text + Environment.NewLine;
            var isStudioVersionPresent = false;
            string studioVersionFile = string.Empty;
            foreach (var extensionContent in installedExtension.Content)
            {
                if (extensionContent.ContentTypeName == "studio-version")
                {
                    // Example: an install path ending in Pkg and a relative path sv.xml combine to
                    // Pkg\sv.xml. This matches a location only if both its directory and its file
                    // name are equal as ordinal, case-sensitive strings.
                    var fileName = Path.Combine(installedExtension.InstallPath, extensionContent.RelativePath);
                    foreach (var studioVersionLocation in studioVersions)
                    {
                        if ((Path.GetDirectoryName(fileName) == Path.GetDirectoryName(studioVersionLocation)) &&
                            (Path.GetFileName(fileName) == Path.GetFileName(studioVersionLocation)))
                        {
                            isStudioVersionPresent = true;
                            studioVersionFile = fileName;
                            // The break leaves only the location loop; the content loop keeps
                            // going, so when several studio-version entries match, the last one is
                            // used.
                            break;
                        }
                    }
                }
            }
            if (isStudioVersionPresent)
            {
                packageInfoControl.Initialize(GetVersions(studioVersionFile, installedExtension)); 
            }
            else
            {
                var packages = new List<PackageListElement>();
                // Without a version file, the header supplies the single row, with an empty
                // assembly and the extension identifier in the GUID slot.
                var packageListElement = new PackageListElement(installedExtension.Header.Name, installedExtension.Header.Version.ToString(), installedExtension.Header.Author, string.Empty, installedExtension.Header.Identifier);
                Description += packageListElement.ToString();
                packages.Add(packageListElement);
                packageInfoControl.Initialize(packages);
            }
        }

        /// <summary>
        /// Reads each Content element under the version file's root, taking its Name, Version,
        /// HelpURL and ReleaseDescription children and pairing them with the extension's author and
        /// identifier.
        /// </summary>
        private List<PackageListElement> GetVersions(string studioVersionFile, IInstalledExtension installedExtension)
        {
            var packages = new List<PackageListElement>();
            var document = XDocument.Load(studioVersionFile);
            var root = document.Root;
            var contentElements = root.Elements("Content");
            foreach (var contentElement in contentElements)
            {
                var packageListElement = new PackageListElementEx(contentElement.Element("Name").Value, contentElement.Element("Version").Value, installedExtension.Header.Author, string.Empty, installedExtension.Header.Identifier,
                    contentElement.Element("HelpURL").Value, contentElement.Element("ReleaseDescription").Value);
                // Appending here depends on the constructor having set Description first; each
                // package adds its multi-line text plus a line break.
                Description += packageListElement + Environment.NewLine;
                packages.Add(packageListElement);
            }
            return packages;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public FrameworkElement ComponentInfoControl { get; private set; }
    }
   
    public class PackageListElementEx : PackageListElement
    {
        /// <summary>
        /// Adds help and release fields to the base package row; the constructor above passes an
        /// empty assembly.
        /// </summary>
        public PackageListElementEx(string name, string version, string company, string assembly, string guid, string helpurl, string releasedescription): base(name, version, company, assembly, guid)
        {
            HelpUrl = helpurl;
            ReleaseDescription = releasedescription;
        }
        public string HelpUrl { get; private set; }
        public string ReleaseDescription { get; private set; }
        /// <summary>
        /// Unlike the base text, this one never prints an Assembly line, and it adds HelpUrl and
        /// Release Description lines after Company.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Name);
            sb.AppendLine( string.Format("Version: {0}", Version ?? string.Empty));
            sb.AppendLine(string.Format("Package GUID: {0}", Guid.ToString()));
            sb.AppendLine(string.Format("Company: {0}", CompanyName ?? string.Empty));
            sb.AppendLine(string.Format("HelpUrl: {0}", HelpUrl ?? string.Empty));
            sb.AppendLine(string.Format("Release Description: {0}", ReleaseDescription??string.Empty));
            return sb.ToString();
        }
    }

    public static class InstalledComponentInfoRegistrar
    {
        /// <summary>
        /// Keyed by Name, ignoring case under the invariant culture, so "Foo" and "foo" share one
        /// slot and the later registration replaces the earlier one.
        /// </summary>
        private static readonly IDictionary<string, IInstalledComponentInfo> RegisteredComponents =
            new Dictionary<string, IInstalledComponentInfo>(StringComparer.InvariantCultureIgnoreCase);

        private static readonly object SyncLock = new Object();

        /// <summary>
        /// Register an InstalledComponentInfo to the InstalledComponentStore so the new component info is loaded within
        /// the help about dialog.
        /// </summary>
        /// <param name="installedComponentInfo">The InstalledComponentInfo that needs to be registered</param>
        public static void Register(IInstalledComponentInfo installedComponentInfo)
        {
            // Both members take SyncLock, so a registration cannot change the dictionary while a
            // snapshot is being copied.
            lock (SyncLock)
            {
                // Null entries and entries with a null or empty Name are dropped without notice.
                if (installedComponentInfo != null && !String.IsNullOrEmpty(installedComponentInfo.Name))
                {
                    RegisteredComponents[installedComponentInfo.Name] = installedComponentInfo;
                }
            }
        }

        public static IList<IInstalledComponentInfo> GetRegisteredComponents()
        {
            lock (SyncLock)
            {
                // Returns a copied list, so the caller can iterate while registrations continue;
                // the order follows the dictionary, which does not promise insertion order.
                return RegisteredComponents.Values.ToList();
            }
        }

    }
}
