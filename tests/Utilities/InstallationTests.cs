/*
 * Writes the registry keys and the ini file that an installation leaves under the current user,
 * under a 99.9 version key. It then checks the install folder, product names, version and shell
 * version read from them, and removes the keys and the folder afterwards.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.Utilities
{
    public class InstallationTests
    {
        [Fact]
        public void NamesVersionAndFoldersComeFromTheInstall()
        {
            const string studioKey = @"SOFTWARE\Teltarex\ObvaFen\";
            var installDir = Path.Combine(Path.GetTempPath(), "StudioInstall" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(installDir);
            try
            {
                // What the setup writes: the configuration root, the user settings and the ini file.
                using (var config = Registry.CurrentUser.CreateSubKey(studioKey + "99.9_Config"))
                {
                    config.SetValue("InstallDir", installDir);
                    config.SetValue("AppName", "ObvaFen");
                    config.SetValue("Productversion", "14.0");
                }
                using (var user = Registry.CurrentUser.CreateSubKey(studioKey + "99.9"))
                {
                    // ExpandString marks the value as holding environment variable references such
                    // as %USERPROFILE%.
                    user.SetValue("VisualStudioProjectsLocation", @"%USERPROFILE%\Documents\Teltarex Studio\99.9", RegistryValueKind.ExpandString);
                }
                // The ini file supplies the version "99.9" and the build number 1645.
                File.WriteAllLines(Path.Combine(installDir, "AvrStudio.ini"), new[] { "version: 99.9", "build:1645" });

                Assert.Equal(installDir, Installation.GetInstallDirectory());
                Assert.Equal(Path.Combine(installDir, "tools"), Installation.GetDirectoryFor("tools"));
                Assert.Equal("ObvaFen", Branding.ProductName);
                Assert.Equal("Teltarex Studio", Branding.DisplayName);
                // Version 99.9 from the ini file and build 1645 give 99.9.1645.0.
                Assert.Equal(new Version(99, 9, 1645, 0), Branding.Version);
                Assert.Equal("14.0", Branding.IsolatedShellVersion);
                // The display name followed by the major version 99.
                Assert.Equal("Teltarex Studio 99", Installation.ProductNameAndMajorVersion);
            }
            finally
            {
                // With false, DeleteSubKeyTree does not throw when the key is absent, so cleanup
                // works even if setup failed part way.
                Registry.CurrentUser.DeleteSubKeyTree(studioKey + "99.9_Config", false);
                Registry.CurrentUser.DeleteSubKeyTree(studioKey + "99.9", false);
                Directory.Delete(installDir, true);
            }
        }
    }
}
