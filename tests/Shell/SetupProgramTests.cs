/*
 * Runs the setup program as a separate mono process from a temp install folder. That folder holds
 * a copy of the program plus one executable copied twice, as the shell and as the back end. After
 * /install, /uninstall and an unknown switch, the test checks registry entries, the command lines
 * the helpers logged, and which folders exist. PATH and the XDG variables point the child at the
 * install folder and at the temp data folders. Dispose removes the temp tree, any help catalog
 * folder found, and two class registry keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Teltarex.CustomCommandLineHandler;
using Xunit;

namespace Tests.Shell
{
    // The setup program as the installer runs it, in an install folder made for the test, against Mono's registry.
    [Collection("Registry")]
    public class SetupProgramTests : IDisposable
    {
        /// <summary>
        /// The per-user settings key; uninstall must remove it entirely.
        /// </summary>
        const string UserRoot = @"SOFTWARE\Teltarex\ObvaFen\7.0";
        readonly string root = Path.Combine(Path.GetTempPath(), "setup" + Guid.NewGuid().ToString("N"));
        readonly string install, localData, roamingData;
        /// <summary>
        /// Set only by the install test once it reads the catalog's registry entry; it stays null
        /// otherwise, so Dispose skips it.
        /// </summary>
        string helpCatalog;

        public SetupProgramTests()
        {
            // Only the install folder is created here; the local and roaming paths get their
            // product subfolders below.
            install = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            localData = Path.Combine(root, "local");
            roamingData = Path.Combine(root, "roaming");
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "Teltarex.CustomCommandLineHandler.exe"), Path.Combine(install, "Teltarex.CustomCommandLineHandler.exe"));
            // The shell and the back end are hosts: the shell's stand-in notes its command line and exits
            // (the back end's stand-in serves a port and has no /exit, so the shell's stands in for it here).
            Directory.CreateDirectory(Path.Combine(install, "atbackend", "codeCache"));
            Directory.CreateDirectory(Path.Combine(install, "ProjectTemplatesCache"));
            File.Copy(Path.Combine(bin, "obvafen.exe"), Path.Combine(install, "obvafen.exe"));
            // The same executable runs as both helpers; each copy writes its log in its own
            // folder, which is how the test tells the two calls apart.
            File.Copy(Path.Combine(bin, "obvafen.exe"), Path.Combine(install, "atbackend", "atbackend.exe"));
            // The copies need the execute bit to be started as processes by name.
            Process.Start("chmod", "+x \"" + Path.Combine(install, "obvafen.exe") + "\" \"" + Path.Combine(install, "atbackend", "atbackend.exe") + "\"").WaitForExit();
            // Seeded so install and uninstall can be seen removing these folders.
            Directory.CreateDirectory(Path.Combine(localData, "Teltarex", "ObvaFen", "7.0"));
            Directory.CreateDirectory(Path.Combine(roamingData, "Teltarex", "ObvaFen", "7.0"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            if (helpCatalog != null)
                Directory.Delete(helpCatalog, true);
            // With false, a missing key raises no error, so a test that never installed can still
            // dispose.
            Registry.ClassesRoot.DeleteSubKeyTree(".atsln", false);
            Registry.ClassesRoot.DeleteSubKeyTree("obvafen.cproj.7.0", false);
        }

        int Run(string option)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(install, "Teltarex.CustomCommandLineHandler.exe") + "\" " + option)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // Mono starts a helper found on PATH, and keeps the user's data folders where XDG says.
            start.EnvironmentVariables["PATH"] = install + ":" + Path.Combine(install, "atbackend") + ":" + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
            start.EnvironmentVariables["XDG_DATA_HOME"] = localData;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = roamingData;
            using (var process = Process.Start(start))
            {
                // Standard output is drained before WaitForExit so a full pipe can't block the
                // child.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Gives null both when the key is missing and when the value is missing.
        /// </summary>
        static object Value(RegistryKey hive, string key, string name)
        {
            using (var k = hive.OpenSubKey(key))
                return k == null ? null : k.GetValue(name);
        }

        [Fact]
        public void InstallWritesEntriesAndRunsHelpersThenUninstallTakesThemOut()
        {
            Assert.Equal(0, Run("/install"));

            Assert.Equal("obvafen.solution.7.0", Value(Registry.ClassesRoot, ".atsln", ""));
            Assert.Equal(Path.Combine(install, "obvafen.exe") + " \"%1\"", Value(Registry.ClassesRoot, @"obvafen.cproj.7.0\shell\open\command", ""));
            Assert.Equal("\"" + Path.Combine(install, "atpackmanager", "PackManager.exe") + "\" \"%1\"", Value(Registry.ClassesRoot, @"obvafen.atpack\shell\open\command", ""));
            Assert.Equal("True", Value(Registry.CurrentUser, UserRoot + @"\ProfileSelectionState", "Status"));
            Assert.NotNull(Value(Registry.CurrentUser, UserRoot, "UserProjectTemplatesLocation"));
            // Install calls the shell twice, with "/setup /log" and then "/InstallVSTemplates
            // /log", one command line per log line.
            Assert.Equal(new[] { "/setup /log", "/InstallVSTemplates /log" }, File.ReadAllLines(Path.Combine(install, "obvafen.log")));
            Assert.Equal(new[] { "/exit" }, File.ReadAllLines(Path.Combine(install, "atbackend", "obvafen.log")));
            // Install clears the back end's code cache and the local data folder but leaves the
            // template cache.
            Assert.False(Directory.Exists(Path.Combine(install, "atbackend", "codeCache")));
            Assert.False(Directory.Exists(Path.Combine(localData, "Teltarex", "ObvaFen", "7.0")));
            Assert.True(Directory.Exists(Path.Combine(install, "ProjectTemplatesCache")));
            // The help catalog's folder is made where its registry entry points.
            using (var catalogs = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Help\v2.2\Catalogs"))
                helpCatalog = catalogs.GetSubKeyNames().Select(n => Value(catalogs, n, "LocationPath") as string).Single(p => p != null).Replace('\\', '/');
            Assert.True(File.Exists(Path.Combine(helpCatalog, "CatalogType.xml")));

            Assert.Equal(0, Run("/uninstall"));

            Assert.Null(Value(Registry.ClassesRoot, ".atsln", ""));
            Assert.Null(Registry.ClassesRoot.OpenSubKey("obvafen.atpack"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(UserRoot));
            Assert.False(Directory.Exists(Path.Combine(install, "ProjectTemplatesCache")));
            Assert.False(Directory.Exists(Path.Combine(roamingData, "Teltarex", "ObvaFen", "7.0")));
        }

        [Fact]
        public void UnknownSwitchDoesNothing()
        {
            // An unrecognized switch still exits with 0 and changes no file, folder or registry
            // entry.
            Assert.Equal(0, Run("/repair"));

            Assert.False(File.Exists(Path.Combine(install, "obvafen.log")));
            Assert.True(Directory.Exists(Path.Combine(install, "atbackend", "codeCache")));
            Assert.Null(Value(Registry.ClassesRoot, ".atsln", ""));
        }
    }
}
