// Where the program is installed: the configuration root that the install writes under
// HKCU\SOFTWARE\Teltarex\ObvaFen\<version>_Config, and the folders below the install directory.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class Installation
    {
        internal const string StudioRegistryKey = @"SOFTWARE\Teltarex\ObvaFen";
        private const string ConfigSuffix = "_Config";
        private const string IniFileName = "AvrStudio.ini";

        /// <summary>
        /// The folder of the running program.
        /// </summary>
        public static string GetAppDir()
        {
            return Application.StartupPath;
        }

        /// <summary>
        /// InstallDir of the configuration root, or the program's own folder when the install has not written one.
        /// </summary>
        public static string GetInstallDirectory()
        {
            var installDir = GetConfigValue("InstallDir");
            return string.IsNullOrEmpty(installDir) ? GetAppDir() : installDir.TrimEnd('\\', '/');
        }

        /// <summary>
        /// A folder directly below the install directory, such as "tools" or the backend's folder.
        /// </summary>
        public static string GetDirectoryFor(string folder)
        {
            return Path.Combine(GetInstallDirectory(), folder);
        }

        /// <summary>
        /// The full version of the install, with the build number that the install's ini file gives.
        /// </summary>
        public static string BuildVersion
        {
            get { return Branding.Version.ToString(); }
        }

        public static string ProductNameAndMajorVersion
        {
            get { return Branding.DisplayName + " " + Branding.Version.Major; }
        }

        /// <summary>
        /// Lines of the install's ini file ("version: 7.0.1645", "build:1645"), empty when there is none.
        /// </summary>
        internal static string[] ReadIniFile()
        {
            var iniFile = Path.Combine(GetInstallDirectory(), IniFileName);
            return File.Exists(iniFile) ? File.ReadAllLines(iniFile) : new string[0];
        }

        internal static string GetIniValue(string key)
        {
            var line = ReadIniFile().FirstOrDefault(l => l.Trim().StartsWith(key + ":", StringComparison.OrdinalIgnoreCase));
            return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        /// <summary>
        /// A value of the configuration root of this install. The install that lives in the program's folder
        /// is taken first, else the newest version that has a root.
        /// </summary>
        internal static string GetConfigValue(string name)
        {
            using (var key = OpenConfigRoot())
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        /// <summary>
        /// The "major.minor" key of this install below SOFTWARE\Teltarex\ObvaFen, or null.
        /// </summary>
        internal static string GetVersionKeyName()
        {
            var name = FindConfigRootName();
            return name == null ? null : name.Substring(0, name.Length - ConfigSuffix.Length);
        }

        private static RegistryKey OpenConfigRoot()
        {
            var name = FindConfigRootName();
            return name == null ? null : Registry.CurrentUser.OpenSubKey(StudioRegistryKey + "\\" + name);
        }

        private static string FindConfigRootName()
        {
            using (var studio = Registry.CurrentUser.OpenSubKey(StudioRegistryKey))
            {
                if (studio == null)
                {
                    return null;
                }
                var roots = studio.GetSubKeyNames()
                    .Where(n => n.EndsWith(ConfigSuffix, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(n => ParseVersion(n.Substring(0, n.Length - ConfigSuffix.Length)))
                    .ToList();
                var appDir = Application.StartupPath.TrimEnd('\\', '/');
                foreach (var root in roots)
                {
                    using (var key = studio.OpenSubKey(root))
                    {
                        var dir = key == null ? null : key.GetValue("InstallDir") as string;
                        if (dir != null && string.Equals(dir.TrimEnd('\\', '/'), appDir, StringComparison.OrdinalIgnoreCase))
                        {
                            return root;
                        }
                    }
                }
                return roots.FirstOrDefault();
            }
        }

        internal static Version ParseVersion(string text)
        {
            Version version;
            return Version.TryParse(text, out version) ? version : new Version(0, 0);
        }
    }
}
