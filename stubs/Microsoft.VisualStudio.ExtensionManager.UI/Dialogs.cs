// Stand-in for the shell's extension manager dialogs (outside code, not served by any registry):
// the dialog window, a gallery entry and the install dialog, which unpacks a downloaded VSIX and
// hands it to the extension manager service.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.VisualStudio.ExtensionManager.Implementation;

namespace Microsoft.VisualStudio.ExtensionManager.UI
{
    /// <summary>The extension manager dialog.</summary>
    public class ExtensionManagerWindow : Window
    {
    }

    /// <summary>An entry of an extension gallery.</summary>
    public class VSGalleryEntry
    {
        public string DownloadUrl { get; set; }
    }

    public class ExtensionInstallDialog
    {
        /// <summary>Why the last install failed.</summary>
        public Exception LastException { get; private set; }

        /// <summary>
        /// In this stub, both public install methods ignore the owner window (and, for an update,
        /// the installed extension), show no dialog, and open DownloadUrl as a local package file
        /// with ZipFile.OpenRead, unlike the shell's dialog, which downloads the package from the
        /// gallery.
        /// </summary>
        public bool DownloadAndInstallExtension(VSGalleryEntry entry, Window owner)
        {
            return Install(entry);
        }

        public bool DownloadAndInstallExtensionUpdate(IInstalledExtension installed, VSGalleryEntry entry, Window owner)
        {
            return Install(entry);
        }

        private bool Install(VSGalleryEntry entry)
        {
            LastException = null;
            try
            {
                var service = ExtensionManagerService.Current;
                if (service == null)
                    throw new InvalidOperationException("No extension manager service.");

                using (var vsix = ZipFile.OpenRead(entry.DownloadUrl))
                {
                    var manifestEntry = vsix.GetEntry("extension.vsixmanifest");
                    if (manifestEntry == null)
                        throw new InvalidDataException("The package has no extension.vsixmanifest.");

                    XDocument manifest;
                    using (var stream = manifestEntry.Open())
                        manifest = XDocument.Load(stream);

                    var identity = manifest.Descendants().First(e => e.Name.LocalName == "Identity");
                    var header = new ExtensionHeader
                    {
                        Identifier = (string)identity.Attribute("Id"),
                        Version = new Version((string)identity.Attribute("Version")),
                        Author = (string)identity.Attribute("Publisher"),
                        Name = (string)manifest.Descendants().FirstOrDefault(e => e.Name.LocalName == "DisplayName") ?? (string)identity.Attribute("Id"),
                    };

                    var installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Extensions", header.Identifier, header.Version.ToString());
                    if (Directory.Exists(installPath))
                        Directory.Delete(installPath, true);
                    vsix.ExtractToDirectory(installPath);

                    var extension = new InstalledExtension(header, installPath);
                    // Content items: VSIX 2 assets and VSIX 1 custom extensions.
                    foreach (var asset in manifest.Descendants().Where(e => e.Name.LocalName == "Asset"))
                        extension.Content.Add(new ExtensionContent((string)asset.Attribute("Type"), (string)asset.Attribute("Path")));
                    foreach (var custom in manifest.Descendants().Where(e => e.Name.LocalName == "CustomExtension"))
                        extension.Content.Add(new ExtensionContent((string)custom.Attribute("Type"), custom.Value));
                    service.Install(extension);
                }
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }
    }
}
