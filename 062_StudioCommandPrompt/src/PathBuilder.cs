/*
 * Builds a semicolon-separated list of directories to put in front of PATH, taken from the install
 * directory, per-user and machine registry settings, and toolchain folders found on disk.
 * GetStudioSpecificPaths passes one growing string through each Add helper in a fixed order. Each
 * helper appends its entry followed by a ';', so the result always ends with a separator and can
 * be joined directly to an existing PATH. When a registry value is missing, or names a directory
 * that does not exist, the entry falls back to a folder under the install directory or is left
 * out.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace StudioCommandPrompt
{
    class PathBuilder
    {
        /// <summary>
        /// Relative path under HKEY_CURRENT_USER; GetMakeFileBuildOptionsValue appends the
        /// assembly's major.minor version and a fixed settings subpath to it.
        /// </summary>
        private static string StudioRegistryKey = @"SOFTWARE\Teltarex\ObvaFen\";
        /// <summary>
        /// Relative path opened under the 32-bit view of HKEY_LOCAL_MACHINE by GetShellInstallPath.
        /// </summary>
        private static string VSRegistryKey = @"SOFTWARE\Microsoft\AppEnv\14.0\";
        /// <summary>
        /// The call order sets the search order: entries appended earlier come first in PATH and
        /// win when two folders hold a program with the same name.
        /// </summary>
        public static string GetStudioSpecificPaths(string installdir)
        {
            string newpath = AddStudioInstallPath(installdir);
            newpath = AddBackendPath(installdir, newpath);
            newpath = AddMakefilePath(installdir, newpath);
            newpath = AddShellUtilsPath(installdir, newpath);
            newpath = AddPackManagerPath(installdir, newpath);
            newpath = AddToolchainPath(installdir, newpath);
            newpath = AddVSIXInstallerPath(newpath);
            return newpath;
        }

        private static string AddStudioInstallPath(string installdir)
        {
            string newpath = installdir + ";";
            return newpath;
        }
        private static string AddBackendPath(string installdir, string newpath)
        {
            newpath = newpath + installdir + @"\atbackend;";
            return newpath;
        }
        private static string AddMakefilePath(string installdir, string newpath)
        {
            // Empty when the registry key or value is missing, in which case GetDirectoryName is
            // not called.
            string fullpathtomake = GetMakeFileBuildOptionsValue("FullPathToMakeExecutable");
            string makedirectory = string.IsNullOrEmpty(fullpathtomake) ? "" : Path.GetDirectoryName(fullpathtomake);
            if (string.IsNullOrEmpty(makedirectory) || !Directory.Exists(makedirectory))
            {
                // This fallback is the same folder AddShellUtilsPath falls back to, so one
                // directory can be listed twice.
                makedirectory = installdir + @"\shellUtils";
            }
            newpath = newpath + makedirectory + ";";
            return newpath;
        }

        private static string AddShellUtilsPath(string installdir, string newpath)
        {
            string shellUtilspath = GetMakeFileBuildOptionsValue("ShellUtilsBasePath");
            if (string.IsNullOrEmpty(shellUtilspath) || !Directory.Exists(shellUtilspath))
            {
                shellUtilspath = installdir + @"\shellUtils";
            }
            newpath = newpath + shellUtilspath + ";";
            return newpath;
        }
        private static string AddPackManagerPath(string installdir, string newpath)
        {
            newpath = newpath + installdir + @"\atpackmanager;";
            return newpath;
        }
        /// <summary>
        /// Each toolchain is added only when both its extension folder and the bin folder inside it
        /// exist. Missing ones are skipped and add no separator.
        /// </summary>
        private static string AddToolchainPath(string installdir, string newpath)
        {

            //  check for installed toolchains in \toolchain\ and add those to the path as well 

            string avr8toolfolder = GetInstalledToolchainExtensionDir(installdir, "avr8");
            string avr8tooldir = BinFolder(avr8toolfolder, "avr8-gnu-toolchain");
            if (Directory.Exists(avr8tooldir))
            {
                newpath = newpath + avr8tooldir + ";";
            }

            string avr32toolfolder = GetInstalledToolchainExtensionDir(installdir, "avr32");
            string avr32tooldir = BinFolder(avr32toolfolder, "avr32-gnu-toolchain");
            if (Directory.Exists(avr32tooldir))
            {
                newpath = newpath + avr32tooldir + ";";
            }

            string armtoolfolder = GetInstalledToolchainExtensionDir(installdir, "arm");
            string armtooldir = BinFolder(armtoolfolder, "arm-gnu-toolchain");
            if (Directory.Exists(armtooldir))
            {
                newpath = newpath + armtooldir + ";";
            }

            // The assembler folder sits inside the same extension folder as the first toolchain,
            // not in its bin subfolder.
            string avrasmtooldir = GetInstalledToolchainExtensionDir(installdir, "avr8") + @"\avrassembler";
            if (Directory.Exists(avrasmtooldir))
            {
                newpath = newpath + avrasmtooldir + ";";
            }

            return newpath;
        }

        private static string AddVSIXInstallerPath(string newpath)
        {
            string shellInstallPath = GetShellInstallPath();
            // The separator is added whatever GetShellInstallPath returns, including an empty
            // string.
            newpath = newpath + shellInstallPath + ";";

            return newpath;
        }

        /// <summary>
        /// Returns "" when either level is missing. Directory.Exists("") is false, so callers that
        /// test the result skip the entry.
        /// </summary>
        private static string BinFolder(string toolfolder, string toolchain)
        {
            if (!Directory.Exists(toolfolder))
            {
                return "";
            }
            string tooldir = toolfolder + @"\" + toolchain + @"\bin";
            if (!Directory.Exists(tooldir))
            {
                return "";
            }
            return tooldir;
        }

        /// <summary>
        /// Returns the AdditionalDllsFolder value as text, or an empty string if the base key, the
        /// subkey, or a non-empty value is missing.
        /// </summary>
        private static string GetShellInstallPath()
        {
            string dir = string.Empty;
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                if (localKey == null)
                {
                    return dir;
                }

                string instKey = VSRegistryKey;

                using (var instRegKey = localKey.OpenSubKey(instKey))
                {
                    if (instRegKey == null)
                    {
                        return dir;
                    }
                    var regVal = instRegKey.GetValue("AdditionalDllsFolder");
                    if (regVal != null && !string.IsNullOrEmpty(regVal.ToString()))
                    {
                        dir = regVal.ToString();
                    }
                }
            }

            return dir;
        }

        private static string GetAssemblyVersionNumber()
        {
            System.Version ver =
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return $"{ver.Major}.{ver.Minor}";
        }
        /// <summary>
        /// Reads one named value from the per-user settings key. Returns an empty string when the
        /// key or a non-empty value is missing. Stored values may be encoded and are decoded by
        /// GetTypedValue.
        /// </summary>
        private static string GetMakeFileBuildOptionsValue(string key)
        {
            string dir = string.Empty;
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            {
                if (localKey == null)
                {
                    return dir;
                }

                string instKey = StudioRegistryKey + GetAssemblyVersionNumber() + @"\ApplicationPrivateSettings\Teltarex\VsIde\AvrStudio\MakeBuilderService\MakeFileBuilderOptions";

                using (var instRegKey = localKey.OpenSubKey(instKey))
                {
                    if (instRegKey == null)
                    {
                        return dir;
                    }
                    var regVal = instRegKey.GetTypedValue(key);
                    if (regVal != null && !string.IsNullOrEmpty(regVal.ToString()))
                    {
                        dir = regVal.ToString();
                    }
                }
            }
            return dir;
        }
        /// <summary>
        /// Returns installdir\toolchain\&lt;name&gt; if it exists, otherwise "", which BinFolder
        /// and the Directory.Exists checks treat as absent.
        /// </summary>
        private static string GetInstalledToolchainExtensionDir(string installdir, string toolchainname)
        {
            string extInstallsDirectory = installdir + @"\toolchain\" + toolchainname;
            if (!Directory.Exists(extInstallsDirectory))
            {
                return "";
            }
            return extInstallsDirectory;
        }
    }

    static class RegistryKeyExtension
    {
        /// <summary>
        /// Decodes values stored as "prefix*TypeName*value". The first part is ignored, the second
        /// names a .NET type, and the rest is converted to that type. Anything that does not decode
        /// is returned unchanged.
        /// </summary>
        public static object GetTypedValue(this RegistryKey key, string keyName)
        {
            object regvalue = key.GetValue(keyName);
            if (regvalue == null)
                return regvalue;

            string[] pairs = regvalue.ToString().Split('*');
            // With fewer than three parts there is no type marker, so a plain string or a
            // null-free raw value passes through as is.
            if (pairs.Length < 3)
                return regvalue;

            var type = System.Type.GetType(pairs[1]);
            // Joins everything after the type name back together, so a value that itself contains
            // '*' survives. For example, "a*System.String*x*y" gives "x*y".
            var value = string.Join("*", pairs, 2, pairs.Length - 2);
            try
            {
                return System.Convert.ChangeType(value, type);
            }
            catch (System.Exception)
            {
                // This also covers an unknown type name: Type.GetType returns null, and ChangeType
                // then throws, which lands here.
                return regvalue;
            }
        }
    }

}
