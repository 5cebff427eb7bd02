/*
 * Runs the AVR Studio 4 project importer end to end on a small .aps file. It checks the calls made
 * on the solution, the conversion log and the files written. An AVR4ConversionEngine subclass
 * swaps in a fake solution that records its calls and captures the conversion target it creates.
 * Through that target the test reaches the imported project by reflection, saves it itself and
 * builds it with the GCC host. The class belongs to the "ATServiceProvider" collection because it
 * replaces the global provider, and xUnit does not run tests of one collection in parallel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;
using ObvaFen.Services.Tool;
using ProjectImporter.Core.Framework;
using Teltarex.VsIde.AvrStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Xunit;

namespace Tests.ProjectSystem
{
    [Collection("ATServiceProvider")]
    public class ConversionEngineTests
    {
        /// <summary>
        /// Records initialization, configuration adds, project saves and the commit as strings in
        /// call order, such as "init blink". All other members do nothing or return null.
        /// </summary>
        private class FakeSolution : IAVRSolution
        {
            public List<string> Calls = new List<string>();
            public IVsSolution Solution { get { return null; } }
            public void RemoveConfiguration(AvrProject project, string configName) { }
            public void AddConfiguration(AvrProject project, string configName) { Calls.Add("config " + configName); }
            public AvrProjectNode GetProjectNode(AvrProject project) { return null; }
            public void ActivateConfiguration(string configName) { }
            public void SaveIfDirty() { }
            public void SaveProject(AvrProject project, string projectDir, string projectName) { Calls.Add("save " + projectName); }
            public void PrepareBuildDependency(string avrProjectName, IEnumerable<string> projectNames) { }
            public void Commit() { Calls.Add("commit"); }
            public void Initialize(string solutionDir, string solutionName) { Calls.Add("init " + solutionName); }
        }

        /// <summary>
        /// Makes the run use Made as its solution and exposes the conversion target the base engine
        /// produces.
        /// </summary>
        private class Engine : AVR4ConversionEngine
        {
            public readonly FakeSolution Made = new FakeSolution();
            public IAsProjectConversionTarget Target;
            protected override IAVRSolution CreateSolution() { return Made; }
            protected override IEnumerable<Tuple<IAsSourceProjectInfoProvider, IAsProjectConversionTarget>> GetSourceProjectsAndTargets(IAVRSolution solution)
            {
                // The Select is deferred, so Target is set only as the base engine enumerates the
                // pairs. After Run it holds the last target enumerated.
                return base.GetSourceProjectsAndTargets(solution).Select(t => { Target = t.Item2; return t; });
            }
        }

        [Fact]
        public void Aps_run_initializes_and_commits_the_solution_and_logs_the_project_steps_and_its_project_builds()
        {
            // A random folder under the temp path, removed in finally before the GCC host is
            // disposed.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            using (var host = new Tests.GccToolchains.GccHost())
            try
            {
                Tests.ProjectTypes.ProjectBuildTests.ProjectFolder(dir);
                // The container answers SToolService itself and passes every other request to the
                // current provider. It is then installed globally so the engine finds the loaded
                // tools.
                var services = new ServiceContainer(ATServiceProvider.GetServiceProvider());
                services.AddService(typeof(SToolService), DeviceListTests.LoadTools());
                ATServiceProvider.SetServiceProvider(services);
                var aps = Path.Combine(dir, "blink.aps");
                // One AVR GCC project "blink" with two sources, one in a subfolder, and a single
                // "default" configuration for atmega328p at -Os.
                File.WriteAllText(aps,
@"<AVRStudio>
  <MANAGEMENT><ProjectName>blink</ProjectName><ProjectType>0</ProjectType><ProjectTypeName>AVR GCC</ProjectTypeName></MANAGEMENT>
  <CODE_CREATION><ObjectFile>default\blink.elf</ObjectFile><EntryFile></EntryFile><SaveFolder>C:\blink\</SaveFolder></CODE_CREATION>
  <DEBUG_TARGET><CURRENT_TARGET>AVR Simulator</CURRENT_TARGET><CURRENT_PART>ATmega328P.xml</CURRENT_PART><WATCHNAMES><Pane0/></WATCHNAMES></DEBUG_TARGET>
  <AVRGCCPLUGIN>
    <FILES><SOURCEFILE>main.c</SOURCEFILE><SOURCEFILE>adc\adc.c</SOURCEFILE></FILES>
    <CONFIGS><CONFIG><NAME>default</NAME><USESEXTERNALMAKEFILE>NO</USESEXTERNALMAKEFILE><EXTERNALMAKEFILE>default\Makefile</EXTERNALMAKEFILE><PART>atmega328p</PART><OUTPUTFILENAME>blink</OUTPUTFILENAME><OUTPUTDIR>default\</OUTPUTDIR><OPTIONSFORALL>-Os</OPTIONSFORALL><LINKEROPTIONS></LINKEROPTIONS></CONFIG></CONFIGS>
    <LASTCONFIG>default</LASTCONFIG><USES_WINAVR>1</USES_WINAVR><GCC_LOC></GCC_LOC><MAKE_LOC></MAKE_LOC>
  </AVRGCCPLUGIN>
</AVRStudio>");
                // Both sources must exist on disk for the copy step and the later build.
                File.WriteAllText(Path.Combine(dir, "main.c"), "int main(void) { return 0; }");
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "adc")).FullName, "adc.c"), "int adc(void) { return 0; }");
                var outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;

                var engine = new Engine();
                var log = new ProjectImporter.Core.Logging.ConversionLog();
                engine.RegisterSinks(new[] { log });
                // Initialize must come before Run; it fixes the source .aps and the output folder.
                engine.Initialize(aps, outDir);
                engine.Run();

                // The solution is initialized under the project's name before anything else and
                // committed last.
                Assert.Equal("init blink", engine.Made.Calls.First());
                Assert.Equal("commit", engine.Made.Calls.Last());
                var project = log.XmlDom.Root.Element("Project");
                Assert.Equal("blink", (string)project.Attribute("name"));
                // The message of each log entry, in the order it was logged.
                var messages = project.Elements("LogEntry").Select(e => (string)e.Element("Message")).ToList();
                Assert.Contains("Source Project Path: " + aps, messages);
                Assert.Contains("Completed : Copying Files", messages);
                // Saving the solution runs on the shell's UI dispatcher, which is not here: that step
                // fails, the project is marked failed, and the run still commits and saves its log.
                Assert.EndsWith("[Activity : Saving ObvaFen 7.0 Solution]", messages.Last());
                // The last message carries both the failure prefix and the activity that failed.
                Assert.StartsWith("Conversion Failed:Project Import Failed", messages.Last());
                Assert.Equal("Failure", (string)project.Attribute("status"));
                // The log is written inside the output folder, with its XSLT stylesheet beside it.
                Assert.StartsWith(outDir, engine.ConversionLogFilePath);
                Assert.True(File.Exists(engine.ConversionLogFilePath));
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(engine.ConversionLogFilePath), ProjectImporter.Core.Logging.ConversionLog.xsltFileName)));

                // The imported project, saved as the solution saves it, builds its items (project-relative) to elf.
                var imported = (AvrProject)typeof(AVRConversionTarget).GetField("Project", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine.Target);
                string file = Path.Combine(outDir, "blink", imported.Name + imported.Extension);
                // Disposing the writer flushes the file before the build reads it.
                using (var writer = new StreamWriter(file))
                {
                    imported.Save(writer);
                }
                Assert.True(Tests.ProjectTypes.ProjectBuildTests.BuildC(file, new Tests.ProjectTypes.BuildEngine()));
                // A successful build leaves the elf under the project's Debug folder.
                Assert.True(File.Exists(Path.Combine(outDir, "blink", "Debug", "blink.elf")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
