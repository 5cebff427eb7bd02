/*
 * Drives the AVR GCC to XC8 importer's converters against small project files and checks what they
 * write. Option mapping and the import log are checked in memory: the mapper either gives an XC8
 * property name or leaves the option to its table of extra flags, and a logger at Info verbosity
 * passes entries on to a ConversionLog sink. The other tests go through Converted, which writes a
 * GCC project and an XC8 project into a fresh temp folder, runs one converter on them and reads
 * the saved XC8 project back before the folder is deleted. xUnit runs the tests of one collection
 * one after another, so these never overlap with the others in the ATServiceProvider collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ConvertAVRtoXC8Wizard.Logger;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
using Xunit;

namespace Tests.Importers
{
    [Collection("ATServiceProvider")]
    public class GccToXC8ConversionTests
    {
        [Fact]
        public void Gcc_options_map_to_xc8_names_or_other_flags_and_the_log_keeps_what_passes_the_verbosity()
        {
            var mapper = new ConvertAVRtoXC8Wizard.Converters.ProjectPropertiesMapper();
            var log = new ConversionLog();
            // The sink is registered before the start call, so it receives everything from the
            // start of the conversion to its end.
            var logger = new ImportSummaryLogger(LogSeverity.Info);
            logger.RegisterSink(log);
            logger.WriteProjectConversionStart("Blink");

            var symbols = new List<string> { "DEBUG", "F_CPU=8000000UL" };
            ProjectProperty xc8;
            // DefSymbols maps one to one. The call returns true, fills in the XC8 name and passes
            // on the very list it was given, as Assert.Same checks.
            Assert.True(mapper.canAddDirectly("avrgcc.compiler.symbols.DefSymbols", symbols, out xc8));
            Assert.Equal("com.norvador.xc8.compiler.symbols.DefSymbols", xc8.xc8PropertyName);
            Assert.Same(symbols, xc8.avrCompatibleValue);
            logger.Write(new LogEntry(LogSeverity.Info, "Added option: " + xc8.xc8PropertyName));

            // ExtraWarnings has no XC8 property, so the call returns false with a null name. The
            // static missedCompatibleOptions table then gives the flag to pass among the other
            // flags instead.
            Assert.False(mapper.canAddDirectly("avrgcc.compiler.warnings.ExtraWarnings", new List<string> { "True" }, out xc8));
            Assert.Null(xc8.xc8PropertyName);
            Assert.Equal("-Wextra", ConvertAVRtoXC8Wizard.Converters.ProjectPropertiesMapper.missedCompatibleOptions["avrgcc.compiler.warnings.ExtraWarnings"]);
            logger.Write(new LogEntry(LogSeverity.Warning, "skipping option: avrgcc.compiler.optimization.Unknown"));
            // Trace is below Info, so this entry is dropped. The final assertion then sees only
            // the Info and Warning entries, in the order they were written, which also shows that
            // the start and end calls add no LogEntry elements of their own.
            logger.Write(new LogEntry(LogSeverity.Trace, "not kept at Info verbosity"));
            logger.WriteProjectConversionEnd(ConversionStatus.SuccessWithErrors);

            var project = log.XmlDom.Root.Element("Project");
            Assert.Equal("SuccessWithErrors", (string)project.Attribute("status"));
            Assert.Equal(new[] { "Info", "Warning" }, project.Elements("LogEntry").Select(e => (string)e.Element("Type")));
        }

        [Fact]
        public void The_build_events_reach_the_saved_xc8_project()
        {
            // Only the GCC Debug group carries the events; the XC8 project starts with an empty
            // Debug_XC8 group. ToDictionary throws on a repeated element name, so each event
            // element must also appear exactly once in the saved project.
            var saved = Converted("<PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \"><PreBuildEvent>echo pre</PreBuildEvent><PostBuildEvent>echo post</PostBuildEvent></PropertyGroup>",
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Debug_XC8' \" />",
                (gcc, node) => new ConvertAVRtoXC8Wizard.Converters.ProjectBuildOptionsConverter(gcc.GCCProject, node, node).Convert())
                .Descendants().ToDictionary(e => e.Name.LocalName, e => e.Value);
            Assert.Equal("echo pre", saved["PreBuildEvent"]);
            Assert.Equal("echo post", saved["PostBuildEvent"]);
        }

        [Fact]
        public void The_xc8_project_has_the_gcc_configurations_each_copied_from_the_templates_release()
        {
            // In the template, Debug carries an Optimization element and Release carries the XC8
            // toolchain name. The exact two-item sequence checked below means the saved project
            // keeps only the renamed Debug_XC8 and Release_XC8 groups, and both hold the toolchain
            // name.
            var groups = Converted("<PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \" /><PropertyGroup Condition=\" '$(Configuration)' == 'Release' \" />",
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \"><Optimization>-O0</Optimization></PropertyGroup>" +
                "<PropertyGroup Condition=\" '$(Configuration)' == 'Release' \"><ToolchainName>com.norvador.xc8</ToolchainName></PropertyGroup>",
                (gcc, node) => new ConvertAVRtoXC8Wizard.Converters.ConfigurationConverter(gcc.GCCProject, node, node).Convert())
                .Descendants(XName.Get("PropertyGroup", Ns)).ToList();
            Assert.Equal(new[] { " '$(Configuration)' == 'Debug_XC8' ", " '$(Configuration)' == 'Release_XC8' " }, groups.Select(g => (string)g.Attribute("Condition")));
            Assert.All(groups, g => Assert.Equal("com.norvador.xc8", (string)g.Element(XName.Get("ToolchainName", Ns))));
        }

        [Fact]
        public void The_gcc_linker_memory_settings_reach_the_xc8_linker_flags_with_their_values()
        {
            using (new Tests.XC8.XC8Host())
            {
                // InitialStack 0x8ff must become -Wl,--defsym=__stack=0x8ff and the flash entry
                // .boot=0x1000 must become -Wl,-section-start=.boot=0x1000, adjacent, in that
                // order, one space apart. Single requires exactly one ToolchainSettings element,
                // and Value joins all its text.
                var settings = Converted("<PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \"><ToolchainSettings><AvrGcc>" +
                    "<avrgcc.linker.memorysettings.InitialStack>0x8ff</avrgcc.linker.memorysettings.InitialStack>" +
                    "<avrgcc.linker.memorysettings.Flash><ListValues><Value>.boot=0x1000</Value></ListValues></avrgcc.linker.memorysettings.Flash>" +
                    "</AvrGcc></ToolchainSettings></PropertyGroup>",
                    "<PropertyGroup Condition=\" '$(Configuration)' == 'Debug_XC8' \"><ToolchainName>com.norvador.xc8</ToolchainName></PropertyGroup>",
                    (gcc, node) => new ConvertAVRtoXC8Wizard.Converters.ProjectToolchainOptionsConverter(gcc.GCCProject, node, node).Convert())
                    .Descendants(XName.Get("ToolchainSettings", Ns)).Single().Value;
                Assert.Contains("-Wl,--defsym=__stack=0x8ff -Wl,-section-start=.boot=0x1000", settings);
            }
        }

        /// <summary>
        /// Both project files are written in the MSBuild namespace, so elements read back from them
        /// must be looked up by names in it.
        /// </summary>
        private const string Ns = "http://schemas.microsoft.com/developer/msbuild/2003";

        /// <summary>
        /// Writes an AVR GCC project with the given configuration groups and an XC8 project with
        /// its own into a new folder, converts, and gives the saved XC8 project.
        /// </summary>
        private static XDocument Converted(string gccGroups, string xc8Groups, Action<GCCProjectFileParser, GccToXC8FilesConversionTests.Node> convert)
        {
            // A GUID in the N format makes the folder name unique to each call, so tests running
            // at once never share files.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xc8-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string gccFile = Path.Combine(dir, "Blink.cproj");
                // An unconditioned group names the device, output type and GCC toolchain; the
                // test's configuration groups follow it.
                File.WriteAllText(gccFile, "<Project xmlns=\"" + Ns + "\"><PropertyGroup><ProjectVersion>6.2</ProjectVersion><avrdevice>ATmega328P</avrdevice><OutputType>Executable</OutputType>" +
                    "<ToolchainName>com.Teltarex.AVRGCC8.C</ToolchainName></PropertyGroup>" + gccGroups + "</Project>");
                string xc8File = Path.Combine(dir, "BlinkXC8.cproj");
                File.WriteAllText(xc8File, "<Project xmlns=\"" + Ns + "\">" + xc8Groups + "</Project>");
                var node = new GccToXC8FilesConversionTests.Node(xc8File);
                convert(new GCCProjectFileParser(gccFile), node);
                // Load reads the whole file into memory before the finally block deletes the
                // folder.
                return XDocument.Load(xc8File);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
