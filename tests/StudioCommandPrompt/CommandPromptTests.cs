/*
 * Checks how the command prompt builds its PATH from the install folder and registry settings, how
 * typed registry values are read, and the shell start info it creates. Settings are written under
 * the program's per-user options key and the shell's machine key, and Dispose deletes both along
 * with the temp root. Expected paths join with backslashes and ';' exactly as the builder produces
 * them.
 */
using System;
using System.IO;
using Microsoft.Win32;
using StudioCommandPrompt;
using Xunit;

namespace Tests.StudioCommandPrompt
{
    // The registry keys are the program's own; Mono keeps its registry per user and machine.
    [Collection("Registry")]
    public class CommandPromptTests : IDisposable
    {
        /// <summary>
        /// The per-user options key that holds the make and shell utils settings.
        /// </summary>
        const string OptionsKey = @"SOFTWARE\Teltarex\ObvaFen\1.0\ApplicationPrivateSettings\Teltarex\VsIde\AvrStudio\MakeBuilderService\MakeFileBuilderOptions";
        /// <summary>
        /// The machine key whose AdditionalDllsFolder value ends the PATH.
        /// </summary>
        const string ShellKey = @"SOFTWARE\Microsoft\AppEnv\14.0";
        readonly string root = Path.Combine(Path.GetTempPath(), "prompt" + Guid.NewGuid().ToString("N"));

        public CommandPromptTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            Registry.CurrentUser.DeleteSubKeyTree(OptionsKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(ShellKey, false);
        }

        string Dir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }

        [Fact]
        public void PathHoldsInstallBackendMakeShellUtilsPackManagerToolchainsAndShellFolders()
        {
            string install = Dir("install");
            string make = Dir("make");
            string shellUtils = Dir("shell");
            // These toolchain folders exist only in this test; the fallback test has none, and its
            // PATH has no toolchain entries.
            Directory.CreateDirectory(install + @"\toolchain\avr8\avr8-gnu-toolchain\bin");
            Directory.CreateDirectory(install + @"\toolchain\avr8\avrassembler");
            using (var key = Registry.CurrentUser.CreateSubKey(OptionsKey))
            {
                key.SetValue("FullPathToMakeExecutable", Path.Combine(make, "make.exe"));
                // Written in the typed form, three parts split by '*', that GetTypedValue reads.
                key.SetValue("ShellUtilsBasePath", "0*System.String*" + shellUtils);
            }
            using (var key = Registry.LocalMachine.CreateSubKey(ShellKey))
            {
                key.SetValue("AdditionalDllsFolder", "/opt/shell");
            }

            string path = PathBuilder.GetStudioSpecificPaths(install);

            // The order is: install, back end, the folder of make.exe, shell utils, pack manager,
            // toolchain bin, assembler, the extra DLL folder, each followed by ';'.
            Assert.Equal(install + ";" + install + @"\atbackend;" + make + ";" + shellUtils + ";" + install + @"\atpackmanager;"
                + install + @"\toolchain\avr8\avr8-gnu-toolchain\bin;" + install + @"\toolchain\avr8\avrassembler;/opt/shell;", path);
        }

        [Fact]
        public void MissingMakeAndShellUtilsSettingsFallBackToBundledShellUtils()
        {
            string install = Dir("install");

            string path = PathBuilder.GetStudioSpecificPaths(install);

            // With no settings, both make and shell utils fall back to install\shellUtils. A
            // missing AdditionalDllsFolder adds an empty entry, which leaves ";;" at the end.
            Assert.Equal(install + ";" + install + @"\atbackend;" + install + @"\shellUtils;" + install + @"\shellUtils;" + install + @"\atpackmanager;;", path);
        }

        [Fact]
        public void TypedRegistryValueIsConvertedAndUnknownTypeComesBackRaw()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(OptionsKey))
            {
                key.SetValue("Typed", "x*System.Int32*42");
                key.SetValue("Joined", "x*System.String*C:\\a*b");
                key.SetValue("Unknown", "x*No.Such.Type*1");
                Assert.Equal(42, key.GetTypedValue("Typed"));
                // Everything after the type name is kept, '*' included, so "C:\a*b" survives the
                // split.
                Assert.Equal("C:\\a*b", key.GetTypedValue("Joined"));
                // An unknown type name makes GetTypedValue return the raw stored string unchanged.
                Assert.Equal("x*No.Such.Type*1", key.GetTypedValue("Unknown"));
            }
        }

        [Fact]
        public void ShellStartsInFolderArgumentAndShowsPromptInfoFile()
        {
            string install = Dir("install");
            string work = Dir("work");
            Directory.CreateDirectory(install + @"\atbackend");
            File.WriteAllText(install + @"\atbackend\AvrStudioPrompt.txt", "welcome");

            // The second argument, the work folder, becomes the working directory.
            var info = ProcessStartInfoBuilder.CreateProcessStartInfo(install, new[] { "prompt", work });

            Assert.Equal("CMD.exe", info.FileName);
            Assert.Equal(work, info.WorkingDirectory);
            // Two spaces follow /K, and the prompt file path is quoted.
            Assert.Equal("/K  type \"" + install + @"\atbackend\AvrStudioPrompt.txt" + "\"", info.Arguments);
        }

        [Fact]
        public void WithoutFolderArgumentOrPromptFileShellStartsInDocumentsWithHint()
        {
            var info = ProcessStartInfoBuilder.CreateProcessStartInfo(Dir("install"), new[] { "prompt" });

            // With neither a folder argument nor a prompt file, the shell falls back to the
            // Personal folder and echoes a hint.
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), info.WorkingDirectory);
            Assert.Equal("/K  echo Use atprogram for programming", info.Arguments);
        }
    }
}
