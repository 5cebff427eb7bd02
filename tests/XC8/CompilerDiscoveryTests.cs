/*
 * Writes registry uninstall keys and bin folders for compiler versions 2.31 and 2.10 under a
 * unique temporary root. It then checks that the package locator lists 2.31, followed by a Native
 * package, and leaves 2.10 out. Dispose removes both keys and the root folder, so later runs see a
 * clean registry.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Toolchain.XC8ToolchainProvider.XC8Common;
using Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator;
using Xunit;

namespace Tests.XC8
{
    // The compiler's setup writes its uninstall key; Mono keeps a registry of its own.
    [Collection("Registry")]
    public class CompilerDiscoveryTests : IDisposable
    {
        const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// A fresh GUID per test instance keeps repeated runs from finding each other's folders.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "xc8" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The false argument means a missing key raises no error, so Dispose succeeds even
            // when Install was never reached.
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "MPLAB XC8 C Compiler v2.31", false);
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "MPLAB XC8 C Compiler v2.10", false);
            Directory.Delete(root, true);
        }


        void Install(string version)
        {
            string bin = Directory.CreateDirectory(Path.Combine(root, version, "bin")).FullName;
            using (var key = Registry.LocalMachine.CreateSubKey(Uninstall + "MPLAB XC8 C Compiler v" + version))
            {
                key.SetValue("DisplayVersion", "v" + version);
                // The location ends in '/'. The expected BasePath has each '/' swapped for '\\',
                // so the locator must return the path with backslashes.
                key.SetValue("InstallLocation", Path.Combine(root, version) + "/");
            }
        }

        [Fact]
        public void FindsTheInstalledCompilersFromVersionTwoTwentyOn()
        {
            Install("2.31");
            Install("2.10");

            var locator = new XC8PackageLocator();
            var packages = locator.GetPackages(ToolchainNames.xc8Compiler);

            // Order is checked as well: the compiler package comes first, Native second.
            Assert.Equal(new[] { "XC8_2.31", "Native" }, packages.Select(p => p.Name));
            Assert.Equal(new Version(2, 31), locator.GetLatestInstalledXC8Toolchain().Key);
            Assert.Equal(Path.Combine(root, "2.31", "bin").Replace('/', '\\'), packages[0].BasePath);
            // Native gets no folder of its own; it reuses the newest compiler's bin path.
            Assert.Equal(packages[0].BasePath, packages[1].BasePath);
        }
    }
}
