namespace Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ObvaFen.Extensibility.Toolchain;
    using Microsoft.Win32;

    /// <summary>
    /// Represents a parser class that enables probing Windows registry for XC8 compiler path
    /// </summary>
    public class XC8RegistryParser : IRegistryParser
    {

        private string GetWindowsRegistrationHive()
        {
            return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        }

        private List<string> GetInstalledXC8RegistryKeyNames()
        {
            RegistryKey localKey = null;
            RegistryKey xc8ReflectionKey = null;

            List<string> xc8SubkeyNameList = new List<string>();
            // The view is chosen to match the OS bitness rather than the process bitness, so a
            // 32-bit host still reads the 64-bit uninstall keys.
            var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                using (xc8ReflectionKey = localKey.OpenSubKey(this.GetWindowsRegistrationHive()))
                {
                    // Find all subkey names with name starting from "MPLAB XC8 C Compiler "
                    xc8SubkeyNameList = (from subKeyame in xc8ReflectionKey.GetSubKeyNames()
                                         where subKeyame.StartsWith("MPLAB XC8 C Compiler", StringComparison.OrdinalIgnoreCase)
                                         select subKeyame).ToList();
                }

                return xc8SubkeyNameList;
            }
        }

        /// <summary>
        /// Returns the all installed XC8 toolchain path discovered from registry
        /// </summary>
        public SortedDictionary<Version, XC8CompilerInfo> DiscoverInstalledXC8Toolchains()
        {
            List<string> xc8SubkeyNameList = this.GetInstalledXC8RegistryKeyNames();

            //// 1. Define an empty dictionary
            SortedDictionary<Version, XC8CompilerInfo> installedXC8Toolchains = new SortedDictionary<Version, XC8CompilerInfo>();

            RegistryKey localKey = null;
            RegistryKey xc8RegistryKey = null;

            // Each subkey reopens the base key below; the shared variables are only reassigned
            // inside the using blocks.
            var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            //// 2. Define the minimum supported XC8 version
            Version minimumSupportedVersion = new Version("2.20");

            //// 3. Read in all the version numbers. Which is also listed in DisplayName.
            xc8SubkeyNameList.ForEach(xc8Subkey =>
            {
                using (localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (xc8RegistryKey = localKey.OpenSubKey(Path.Combine(this.GetWindowsRegistrationHive(), xc8Subkey)))
                    {
                        if (xc8RegistryKey != null)
                        {
                            // Every character except digits and dots is stripped, so "v2.31"
                            // becomes "2.31". A missing DisplayVersion value throws.
                            string bareVersion = Regex.Replace(xc8RegistryKey.GetValue("DisplayVersion").ToString(), @"[^0-9.]", "");

                            if (!string.IsNullOrEmpty(bareVersion))
                            {
                                // Throws on text left with a single number or stray dots, for
                                // example "2" or "2..3".
                                Version version = new Version(bareVersion);

                                //// Add only if XC8 supports MSBuild integration
                                if (version >= minimumSupportedVersion)
                                {
                                    // The install location gets "bin" appended, with forward
                                    // slashes normalised and any trailing backslash removed.
                                    string location = this.normalizeSlashes(Path.Combine(xc8RegistryKey.GetValue("InstallLocation").ToString(), "bin"));

                                    //// 4. Insert the full path of the location into the dictionary
                                    installedXC8Toolchains.Add(version, new XC8CompilerInfo(version, location));
                                }
                            }
                        }
                    }
                }
            });

            //// 5. Return the dictionary
            return installedXC8Toolchains;
        }

        private string normalizeSlashes(string xc8CompilerPath)
        {
            string normalizedPath = xc8CompilerPath.Replace("/", @"\");
            // Only one trailing backslash is removed.
            if (normalizedPath.EndsWith(@"\"))
            {
                normalizedPath = normalizedPath.Remove(normalizedPath.Length - 1, 1);
            }

            return normalizedPath;
        }
    }
}
