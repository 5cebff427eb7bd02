// The product's names and version, as the install keeps them: the configuration root's AppName and
// Productversion, the install's ini file, and the user's projects folder under Documents.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class Branding
    {
        /// <summary>
        /// AppName of the configuration root, else the program's own product name.
        /// </summary>
        public static string ProductName
        {
            get
            {
                var appName = Installation.GetConfigValue("AppName");
                return string.IsNullOrEmpty(appName) ? Application.ProductName : appName;
            }
        }

        /// <summary>
        /// The name of the product's folder under Documents, as the install sets the projects location
        /// (Documents\&lt;name&gt;\&lt;version&gt;), else the product name.
        /// </summary>
        public static string DisplayName
        {
            get
            {
                var ver = Installation.GetVersionKeyName();
                if (ver != null)
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(Installation.StudioRegistryKey + "\\" + ver))
                    {
                        var location = key == null ? null : key.GetValue("VisualStudioProjectsLocation", null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string;
                        if (!string.IsNullOrEmpty(location))
                        {
                            var parent = Path.GetFileName(Path.GetDirectoryName(location.TrimEnd('\\', '/').Replace('\\', Path.DirectorySeparatorChar)));
                            if (!string.IsNullOrEmpty(parent))
                            {
                                return parent;
                            }
                        }
                    }
                }
                return ProductName;
            }
        }

        /// <summary>
        /// The version line of the install's ini file, with the build number of its build line when the
        /// version has none; else the program's own product version.
        /// </summary>
        public static Version Version
        {
            get
            {
                Version version;
                if (!Version.TryParse(Installation.GetIniValue("version") ?? string.Empty, out version))
                {
                    version = Installation.ParseVersion(Application.ProductVersion);
                }
                int build;
                if (version.Build <= 0 && int.TryParse(Installation.GetIniValue("build"), out build) && build > 0)
                {
                    version = new Version(version.Major, version.Minor, build, Math.Max(version.Revision, 0));
                }
                return version;
            }
        }

        /// <summary>
        /// Productversion of the configuration root (the isolated shell's version), else major.minor.
        /// </summary>
        public static string IsolatedShellVersion
        {
            get
            {
                var shellVersion = Installation.GetConfigValue("Productversion");
                return string.IsNullOrEmpty(shellVersion) ? Version.ToString(2) : shellVersion;
            }
        }
    }
}
