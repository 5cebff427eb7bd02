/*
 * Gathers three things once, when the component is built: the host shell's SKU list, a product
 * version read from an ini file, and the version of one installed extension. It exposes them
 * through properties that only this class sets. The constructor must create SKUs before
 * InitializeData fills it. Each version lookup catches every exception and leaves an empty string,
 * so a missing extension, setting or file does not stop construction.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell.Settings;
using Eldalor.DevStore.Client;
using System.Collections.Generic;

namespace Eldalor.DevStore.Shell
{
    [Clide.CommonComposition.Component(IsSingleton = true)]
    class DevStoreClientHost : IDevStoreClientHost
    {
        private IVsShell shell;
        private IVsExtensionManager extensionManager;
        /// <summary>
        /// The extension manager arrives typed as the service identifier and is cast to the
        /// interface; this explicit cast throws if the object does not implement it.
        /// </summary>
        public DevStoreClientHost(IVsShell shell, SVsExtensionManager extensionManager)
        {
            this.shell = shell;
            this.SKUs = new List<KeyValuePair<string, string>>();
            this.extensionManager = (IVsExtensionManager)extensionManager;
            InitializeData();
            InitializeProductVersion();
            InitializeClientVersion();
        }

        public string AppId => "00000000-0000-0000-0000-000000000000";
        public List<KeyValuePair<string, string>> SKUs { get; private set; }
        public string ProductVersion { get; private set; }
        public string ClientVersion { get; private set; }

        private void InitializeData()
        {
            var skus = this.shell.GetSKUs(ServiceProvider.GlobalProvider);
            // Each SKU becomes a pair with its name as key and its version as value, in the order
            // GetSKUs returns them.
            foreach (var sku in skus)
                this.SKUs.Add(new KeyValuePair<string, string>(sku.Value, sku.Version));
        }

        private void InitializeClientVersion()
        {

            try
            {
                // Any exception from the lookup or from the member chain after it ends with
                // ClientVersion set to the empty string.
                this.ClientVersion = this.extensionManager.GetInstalledExtension("ObvaFen7ExtensionManager").Header.Version.ToString();
            }
            catch
            {
                this.ClientVersion = string.Empty;
            }
        }
        private void InitializeProductVersion()
        {
            // ProductVersion keeps this empty value unless every step below succeeds.
            this.ProductVersion = string.Empty;
            try
            {
                var ssm = new ShellSettingsManager(ServiceProvider.GlobalProvider);
                var store = ssm.GetReadOnlySettingsStore(SettingsScope.Configuration);

                if (store.PropertyExists("", "InstallDir"))
                {
                    var iniFile = Path.Combine(store.GetString("", "InstallDir"), "AVRStudio.ini");
                    if (File.Exists(iniFile))
                    {
                        // Only the first line starting with "version", in any letter case, is
                        // used.
                        var versionLine = File.ReadAllLines(iniFile)
                            .FirstOrDefault(line => line.StartsWith("version", StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrEmpty(versionLine))
                        {
                            Version v;
                            // For a line "Version : 1.2.3", lower-casing and then removing spaces,
                            // "version" and ":" leaves "1.2.3". Version.TryParse accepts it, and
                            // the cleaned string itself is stored.
                            var versionString = versionLine.ToLower()
                                .Replace(" ", string.Empty)
                                .Replace("version", string.Empty)
                                .Replace(":", string.Empty);
                            if (Version.TryParse(versionString, out v))
                            {
                                this.ProductVersion = versionString;
                            }
                        }
                    }
                }

            }
            catch
            {
                this.ProductVersion = string.Empty;
            }

        }
    }
}
