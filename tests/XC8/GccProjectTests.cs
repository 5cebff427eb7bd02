/*
 * Writes a .cproj to a unique temp file, parses it with GCCProjectFileParser and checks the
 * project model it builds. The file has a fixed header PropertyGroup, fixed item groups, and
 * configuration groups supplied by each test. Dispose deletes the file after each test.
 */
using System;
using System.IO;
using System.Linq;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
using Xunit;

namespace Tests.XC8
{
    public class GccProjectTests : IDisposable
    {
        readonly string file = Path.Combine(Path.GetTempPath(), "gcc" + Guid.NewGuid().ToString("N") + ".cproj");

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// The caller's configuration groups go between the header PropertyGroup and the item
        /// groups. Everything else is fixed, so tests differ only in their conditioned groups.
        /// </summary>
        IGCCProject Read(string configurations)
        {
            File.WriteAllText(file,
                "<Project xmlns='http://schemas.microsoft.com/developer/msbuild/2003'>" +
                "<PropertyGroup><ProjectVersion>6.2</ProjectVersion><avrdevice>ATmega328P</avrdevice><OutputType>Executable</OutputType><ToolchainName>com.Teltarex.AVRGCC8.C</ToolchainName></PropertyGroup>" +
                configurations +
                "<ItemGroup><Folder Include='src' /></ItemGroup>" +
                "<ItemGroup><Compile Include='src\\main.c'><SubType>compile</SubType>" +
                "<CustomCompilationSetting Condition=\"'$(Configuration)' == 'Debug'\">-O0</CustomCompilationSetting></Compile>" +
                "<Compile Include='..\\common\\util.c'><Link>src\\util.c</Link></Compile><None Include='readme.txt' /></ItemGroup>" +
                "</Project>");
            // The parser reads the file at construction, and its GCCProject property holds the
            // result.
            return new GCCProjectFileParser(file).GCCProject;
        }

        [Fact]
        public void ReadsConfigurationsFilesAndFolders()
        {
            var project = Read(
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Release' \"><ToolchainSettings><AvrGcc>" +
                "<avrgcc.compiler.optimization.level>Optimize for size (-Os)</avrgcc.compiler.optimization.level>" +
                "<avrgcc.compiler.symbols.DefSymbols><ListValues><Value>NDEBUG</Value></ListValues></avrgcc.compiler.symbols.DefSymbols>" +
                "</AvrGcc></ToolchainSettings><OutputPath>bin\\Release\\</OutputPath><PostBuildEvent>echo done</PostBuildEvent></PropertyGroup>");

            // The ProjectVersion text "6.2" comes back as a Version.
            Assert.Equal(new object[] { "ATmega328P", "Executable", "com.Teltarex.AVRGCC8.C", new Version(6, 2) }, new object[] { project.DeviceName, project.OutputType, project.ToolChainName, project.ProjectVersion });
            // Only the conditioned group becomes a configuration; the header PropertyGroup does
            // not, so Release is the single entry.
            GCCConfiguration release = project.Configurations.Single();
            // A configuration with no PreBuildEvent element reads as an empty string, not null.
            Assert.Equal(new[] { "Release", "bin\\Release\\", "echo done", "" }, new[] { release.ConfigName, release.OutputPath, release.PostBuildEventCommand, release.PreBuildEventCommand });
            Assert.Equal("Optimize for size (-Os)", release.ToolchainOptions.CCompiler.OptimizationLevel);
            // The ListValues/Value children become a list of symbol strings.
            Assert.Equal(new[] { "NDEBUG" }, release.ToolchainOptions.CCompiler.SymbolDefines);
            Assert.Equal(new[] { "src" }, project.FolderItems.Select(f => f.Include));
            Assert.Equal(new[] { "src\\main.c", "..\\common\\util.c" }, project.CompileItems.Select(f => f.Include));
            // The setting is keyed by the configuration name taken from its Condition, here Debug.
            Assert.Equal("-O0", project.CompileItems[0].CustomCompilationSetting["Debug"]);
            // Only util.c has a Link element. Its logical path comes from Link, while Include
            // keeps the real relative path.
            Assert.Equal("src\\util.c", project.CompileItems.Single(f => f.IsLink).LinkFileLogicalPath);
            Assert.Equal(new[] { "readme.txt" }, project.NoneItems.Select(f => f.Include));
        }

        [Fact]
        public void AnUnknownConfigurationIsReadLikeAnyOtherAndAConditionWithoutANameIsSkipped()
        {
            // The second group's condition compares with != '' and names no configuration.
            var project = Read(
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Profile' \"><OutputPath>bin\\Profile\\</OutputPath></PropertyGroup>" +
                "<PropertyGroup Condition=\" '$(Configuration)' != '' \"><OutputPath>bin\\Any\\</OutputPath></PropertyGroup>");

            // Profile is read even though it is neither Debug nor Release. The nameless group is
            // skipped, so Profile is the single configuration.
            GCCConfiguration profile = project.Configurations.Single();
            Assert.Equal("Profile", profile.ConfigName);
            Assert.Equal("bin\\Profile\\", profile.OutputPath);
            // With no ToolchainSettings element, the optimization level stays null.
            Assert.Null(profile.ToolchainOptions.CCompiler.OptimizationLevel);
        }
    }
}
