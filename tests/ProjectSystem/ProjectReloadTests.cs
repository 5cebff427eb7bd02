using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Exceptions;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader;
using Xunit;

namespace Tests.ProjectSystem
{
    public class ProjectReloadTests
    {
        [Fact]
        public void EachOlderVersionIsUpgradedStepByStepToTheCurrentOne()
        {
            // Files before Beta2 (1.0, or no version at all) take the Beta2 to 5.0 step twice.
            var steps = new[] { "1.0", "1.1", "1.1", "5.0", "5.1", "6.0", "6.1", "6.2" };
            var skipped = new Dictionary<string, int> { { "", 0 }, { "1.0", 1 }, { "1.1", 2 }, { "5.0", 3 }, { "5.1", 4 }, { "6.0", 5 }, { "6.1", 6 }, { "6.2", 7 } };
            foreach (var version in skipped)
            {
                List<IProjectFileUpgrader> chain = AvrProjectUpgraderFactory.GetRequiredUpgraders(new AvrProjectVersion(version.Key), false).ToList();
                Assert.Equal(steps.Skip(version.Value), chain.Select(u => u.OldVersion.ToString()));
                Assert.True(chain.Last().NewVersion == AvrProjectVersion.LatestProjectVersion, version.Key);
                Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, chain.Count - 1)), chain.Select(u => u.RequiresBackup));
            }
            Assert.Empty(AvrProjectUpgraderFactory.GetRequiredUpgraders(AvrProjectVersion.LatestProjectVersion, true));
        }

        [Fact]
        public void AProjectFileNewerThanTheProgramIsRefusedOnLoad()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cproj");
            File.WriteAllText(file, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup>" +
                "<ProjectVersion>7.1</ProjectVersion><avrdevice>ATmega8</avrdevice></PropertyGroup></Project>");
            try
            {
                Guid iid = Guid.Empty;
                int canceled;
                var error = Assert.Throws<InvalidProjectFileException>(() => new Node().Load(file, null, null, 0, ref iid, out canceled));
                Assert.Contains("Incorrect project version (7.1)", error.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheGdbOfTheGlobalOverrideWinsOverTheToolchainsUnlessTheProjectNamesItsOwn()
        {
            var project = Tuple.Create(@"C:\proj\gdb.exe", "True", "", "");
            var getter = new Getter { Project = project, Global = Tuple.Create(@"C:\global\gdb.exe", "True", "", "") };
            GdbPathResolver.GdbPathGetter = getter;
            try
            {
                Assert.Equal(project, GdbPathResolver.GetGdbEnvironment("com.Teltarex.AVRGCC8.C", "Native", Platforms.AVR8, project));
                var noProject = Tuple.Create("", "False", "", "");
                Assert.Equal(getter.Global, GdbPathResolver.GetGdbEnvironment("com.Teltarex.AVRGCC8.C", "Native", Platforms.AVR8, noProject));
                getter.Global = Tuple.Create(" ", "False", "", "");
                Assert.Equal(getter.Toolchain, GdbPathResolver.GetGdbEnvironment(null, null, Platforms.ARM, noProject));
            }
            finally
            {
                GdbPathResolver.GdbPathGetter = null;
            }
        }

        private sealed class Getter : IGdbPathGetter
        {
            public Tuple<string, string, string, string> Project;
            public Tuple<string, string, string, string> Global;
            public readonly Tuple<string, string, string, string> Toolchain = Tuple.Create(@"C:\flavour\bin\arm-none-eabi-gdb.exe", "false", "", "");

            public Tuple<string, string, string, string> GetGdbPathFromGlobalOverride() => Global;
            public Tuple<string, string, string, string> GetGdbPathFromToolChain() => Toolchain;
            public Tuple<string, string, string, string> GetGdbPathFromProject() => Project;
        }

        private sealed class Node : AvrProjectNode
        {
            public override void AddLanguageProperty()
            {
            }

            public override string GetLegacyToolchainName() => "AVRGCC8";
        }
    }
}
