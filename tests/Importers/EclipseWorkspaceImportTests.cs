/*
 * Tests the AVR32 Eclipse workspace importer. Helpers write .project and .cproject files into a
 * temporary workspace. EclipseWorkspace lists the projects with their rejection reasons, and
 * Avr32ProjectFinder reads build configurations and source trees. The last test drives the project
 * selection page through its private controls, then runs the conversion engine with a fake
 * solution and a dictionary of services, and checks the conversion log and the copied files. That
 * test replaces the global service provider and the generator's static toolchain service, hence
 * the shared collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Wizard;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Xunit;

namespace Tests.Importers
{
    [Collection("ATServiceProvider")]
    public class EclipseWorkspaceImportTests
    {
        /// <summary>
        /// The AVR32 nature and the managed-build nature that the importable projects carry.
        /// </summary>
        private const string Avr32Natures = "<nature>com.teltarex.avr32.core.nature</nature><nature>org.eclipse.cdt.managedbuilder.core.managedBuildNature</nature>";

        /// <summary>A managed-build .cproject with one Debug configuration whose compiler tool is the one named.</summary>
        private static string CProject(string name, string compiler)
        {
            // The compiler tool's name decides whether the configuration has an AVR32 toolchain,
            // and its mcu option names the device. The source entry excludes src/old.c, and the
            // builder path points at the Debug folder.
            return @"<?xml version='1.0'?><cproject><storageModule moduleId='org.eclipse.cdt.core.settings'><cconfiguration>
  <storageModule moduleId='cdtBuildSystem' version='4.0.0'>
    <configuration name='Debug' parent='com.teltarex.avr32.managedbuild.config.Debug' artifactName='${ProjName}' buildArtefactType='org.eclipse.cdt.build.core.buildArtefactType.exe'>
      <folderInfo resourcePath=''><toolChain><builder buildPath='${workspace_loc:/" + name + @"/Debug}'/>
        <tool name='" + compiler + @"'><option superClass='avr32.c.compiler.option.mcu' value='-mpart=uc3a0512' valueType='string'/></tool>
      </toolChain></folderInfo>
      <sourceEntries><entry name='src' excluding='old.c'/></sourceEntries>
    </configuration>
  </storageModule></cconfiguration></storageModule></cproject>";
        }

        /// <summary>
        /// Writes a .project with a reference to a project "common", a make build location in
        /// Debug, the given natures, and src/board.c linked to a file outside the workspace. A null
        /// cproject leaves the .project without a .cproject beside it.
        /// </summary>
        private static string WriteProject(string workspace, string name, string natures, string cproject)
        {
            var dir = Directory.CreateDirectory(Path.Combine(workspace, name)).FullName;
            File.WriteAllText(Path.Combine(dir, ".project"),
@"<?xml version='1.0' encoding='UTF-8'?>
<projectDescription>
  <name>" + name + @"</name>
  <projects><project>common</project></projects>
  <buildSpec><buildCommand><name>org.eclipse.cdt.make.core.makeBuilder</name><arguments>
    <dictionary><key>org.eclipse.cdt.make.core.buildLocation</key><value>${workspace_loc:/" + name + @"/Debug}</value></dictionary>
  </arguments></buildCommand></buildSpec>
  <natures>" + natures + @"</natures>
  <linkedResources><link><name>src/board.c</name><type>1</type><location>C:/boards/board.c</location></link></linkedResources>
</projectDescription>");
            if (cproject != null)
            {
                File.WriteAllText(Path.Combine(dir, ".cproject"), cproject);
            }
            return dir;
        }

        [Fact]
        public void Workspace_lists_its_projects_and_reports_the_ones_it_cannot_import()
        {
            var ws = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // blink's .cproject is empty, which is still enough to be listed. The C++ nature
                // makes it a C++ project.
                WriteProject(ws, "blink", Avr32Natures + "<nature>org.eclipse.cdt.core.ccnature</nature>", "<?xml version='1.0'?><cproject/>");
                WriteProject(ws, "plain", "<nature>org.eclipse.cdt.core.cnature</nature>", "<?xml version='1.0'?><cproject/>");
                // Without a .cproject, this project is rejected as an unsupported AVR32 directory.
                WriteProject(ws, "half", "<nature>org.eclipse.cdt.managedbuilder.core.managedBuildNature</nature>", null);

                // Keyed by folder name, which matches each project's name here.
                var projects = new EclipseWorkspace(new DirectoryInfo(ws)).GetProjects().ToDictionary(p => p.ProjectDirectoryInfo.Name);

                var blink = projects["blink"];
                Assert.False(blink.ProjectInformation.IsInvalidProject);
                Assert.True(blink.ProjectInformation.IsCppProject);
                Assert.Equal("blink", blink.ProjectName);
                // blink's .cproject is empty, so the only Debug it names is the make build
                // location in its .project.
                Assert.Equal("Debug", blink.ActiveConfiguration);
                Assert.Equal(new[] { "common" }, blink.ProjectReferences);
                // Item2 holds the link's location; its last path segment is board.c.
                Assert.Equal("board.c", blink.LinkedFiles.Single().Item2.Split('/').Last());

                Assert.Equal("Unsupported Project Nature", projects["plain"].ProjectInformation.InvalidProjectReason);
                Assert.Equal("Unsupported AVR32 Project directory", projects["half"].ProjectInformation.InvalidProjectReason);
            }
            finally
            {
                Directory.Delete(ws, true);
            }
        }

        [Fact]
        public void A_configuration_without_a_parent_is_read_without_a_toolchain()
        {
            var ws = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // Without the parent attribute, the configuration has no toolchain and the device
                // counts as unsupported.
                WriteProject(ws, "blink", Avr32Natures, CProject("blink", "32-bit AVR/GNU C Compiler").Replace(" parent='com.teltarex.avr32.managedbuild.config.Debug'", ""));

                var project = new Avr32ProjectFinder(new EclipseWorkspace(new DirectoryInfo(ws))).GetAvr32Projects().Single();

                var configuration = project.GetBuildConfigurations().Single();
                Assert.Equal("Debug", configuration.Name);
                Assert.Null(configuration.ToolChainInfo);
                Assert.False(project.IsDeviceSupported);
            }
            finally
            {
                Directory.Delete(ws, true);
            }
        }

        [Fact]
        public void The_framework_folder_whose_name_has_spaces_is_left_out()
        {
            var ws = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                var blink = WriteProject(ws, "blink", Avr32Natures, CProject("blink", "32-bit AVR/GNU C Compiler"));
                Directory.CreateDirectory(Path.Combine(blink, "src"));
                File.WriteAllText(Path.Combine(blink, "src", "main.c"), "int main(void) { return 0; }");
                // The folder's name contains spaces, and its files must not enter the source tree.
                Directory.CreateDirectory(Path.Combine(blink, "UC3 Software Framework"));
                File.WriteAllText(Path.Combine(blink, "UC3 Software Framework", "gpio.c"), "");

                var project = new Avr32ProjectFinder(new EclipseWorkspace(new DirectoryInfo(ws))).GetAvr32Projects().Single();

                // Declared as null first so the lambda can call itself.
                Func<IEnumerable<SourceNode>, IEnumerable<string>> names = null;
                // Gives each node's file name followed by its children's names, depth first.
                names = nodes => nodes.SelectMany(n => new[] { Path.GetFileName(n.Path) }.Concat(names(n.Children)));
                var imported = names(project.GetBuildConfigurations().Single().SourceTree.Roots).ToList();
                Assert.Contains("main.c", imported);
                Assert.DoesNotContain("gpio.c", imported);
                Assert.DoesNotContain("UC3 Software Framework", imported);
            }
            finally
            {
                Directory.Delete(ws, true);
            }
        }

        /// <summary>
        /// Records only Initialize, with the solution name, and Commit; the other members do
        /// nothing.
        /// </summary>
        private class FakeSolution : IAVRSolution
        {
            public List<string> Calls = new List<string>();
            public IVsSolution Solution { get { return null; } }
            public void RemoveConfiguration(AvrProject project, string configName) { }
            public void AddConfiguration(AvrProject project, string configName) { }
            public AvrProjectNode GetProjectNode(AvrProject project) { return null; }
            public void ActivateConfiguration(string configName) { }
            public void SaveIfDirty() { }
            public void SaveProject(AvrProject project, string projectDir, string projectName) { }
            public void PrepareBuildDependency(string avrProjectName, IEnumerable<string> projectNames) { }
            public void Commit() { Calls.Add("commit"); }
            public void Initialize(string solutionDir, string solutionName) { Calls.Add("init " + solutionName); }
        }

        /// <summary>The wizard's engine, creating its solution in this test instead of the shell.</summary>
        private class Engine : AVR32ConversionEngine
        {
            public readonly FakeSolution Made = new FakeSolution();
            /// <summary>
            /// The engine uses this fake in place of a solution in the shell.
            /// </summary>
            protected override IAVRSolution CreateSolution() { return Made; }
        }

        /// <summary>The host's device service as the conversion asks it: the platform of a device.</summary>
        private class Devices : IDeviceInfoService, SDeviceInfoService
        {
            /// <summary>
            /// AT32 names count as AVR32 and all others as AVR8. The other members throw, so a call
            /// to them fails the test.
            /// </summary>
            public Platforms GetPlatform(string name) { return name.StartsWith("AT32") ? Platforms.AVR32 : Platforms.AVR8; }
            public IEnumerable<IDevice> GetDevices() { throw new NotSupportedException(); }
            public IEnumerable<IDevice> GetDevices(DeviceSignatures signatures) { throw new NotSupportedException(); }
            public IEnumerable<string> GetDevicesAsString() { throw new NotSupportedException(); }
            public IDevice GetDeviceFromName(string name) { throw new NotSupportedException(); }
            public IEnumerable<IDeviceSummary> GetDeviceSummaries() { throw new NotSupportedException(); }
            public IDeviceSummary GetDeviceSummary(string deviceName) { throw new NotSupportedException(); }
        }

        private class Services : IServiceProvider
        {
            private readonly Dictionary<Type, object> services;
            public Services(Dictionary<Type, object> services) { this.services = services; }
            /// <summary>
            /// Types not in the dictionary give null.
            /// </summary>
            public object GetService(Type serviceType) { object service; return services.TryGetValue(serviceType, out service) ? service : null; }
        }

        [Fact]
        public void Project_page_lists_the_workspace_and_its_engine_imports_the_chosen_project()
        {
            var ws = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Services can still be added after the provider is set, because the provider reads
            // this same dictionary.
            var services = new Dictionary<Type, object> { { typeof(SStatusReportService), new StatusLog() } };
            using (var toolchains = new Tests.GccToolchains.GccHost())
            try
            {
                // The toolchain options are made by the installed 32-bit GCC toolchain.
                services[typeof(SToolchainService)] = ATServiceProvider.ToolchainService;
                // The generator holds the toolchain service statically; the finally block resets
                // it to null.
                AVR32ToAVRStudio5ToolChainGenerator.SetToolchainService(ATServiceProvider.ToolchainService);
                ATServiceProvider.SetServiceProvider(new Services(services));

                var blink = WriteProject(ws, "blink", Avr32Natures, CProject("blink", "32-bit AVR/GNU C Compiler"));
                Directory.CreateDirectory(Path.Combine(blink, "src"));
                File.WriteAllText(Path.Combine(blink, "src", "main.c"), "int main(void) { return 0; }");
                // old.c is excluded by the .cproject, so it must not be copied.
                File.WriteAllText(Path.Combine(blink, "src", "old.c"), "");
                Directory.CreateDirectory(Path.Combine(blink, "Debug"));
                // The Debug build folder with its output must not be copied either.
                File.WriteAllText(Path.Combine(blink, "Debug", "blink.elf"), "");
                // An 8-bit compiler is no toolchain of this importer: the project has no device.
                WriteProject(ws, "eight", Avr32Natures, CProject("eight", "AVR/GNU C Compiler"));
                // half carries the natures but has no .cproject.
                WriteProject(ws, "half", Avr32Natures, null);
                // The output lies inside the workspace, so the final delete removes it too.
                var outDir = Path.Combine(ws, "out");

                var engine = new Engine();
                var log = new ProjectImporter.Core.Logging.ConversionLog();
                // The log collects the engine's messages as XML, which are read after Run.
                engine.RegisterSinks(new[] { log });
                using (var form = new Form())
                using (var page = new EclipseProjectsSelectionPage(engine))
                {
                    form.Controls.Add(page);
                    form.Show();
                    // The page's controls are private fields, reached by reflection under their
                    // field names.
                    Func<string, Control> control = name => (Control)typeof(EclipseProjectsSelectionPage)
                        .GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

                    control("textBoxAvr32WorkspaceLocation").Text = ws;
                    var find = (Button)control("button_FindProject");
                    find.PerformClick();
                    // Pumps messages until the find button is enabled again, at most 30 seconds;
                    // the test takes that as the end of the search.
                    for (var until = DateTime.Now.AddSeconds(30); !find.Enabled && DateTime.Now < until; Thread.Sleep(10))
                    {
                        Application.DoEvents();
                    }

                    var projects = (CheckedListBox)control("checkedListBoxProjects");
                    // Only blink is offered; eight and half are listed as rejected.
                    Assert.Equal(new[] { "blink" }, projects.Items.Cast<object>().Select(p => p.ToString()));
                    // Rejected projects map their name to the reason in the second column.
                    var rejected = ((ListView)control("lstViewInvalidProject")).Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                    Assert.Equal("No Device Information available.", rejected["eight"]);
                    Assert.Equal("Unsupported AVR32 Project directory", rejected["half"]);

                    string reason;
                    // Leaving with no project checked is refused with a reason.
                    Assert.False(page.TryLeavePage(out reason));
                    Assert.Equal("Please choose atleast one project", reason);

                    // Checking a project names the solution after it; the folder was set to the workspace.
                    projects.SetItemChecked(0, true);
                    Assert.Equal("blink", control("textBoxSolutionName").Text);
                    Assert.Equal(ws, control("textBoxSolutionFolderPath").Text);
                    // Sends the solution into the workspace's out folder before leaving the page.
                    control("textBoxSolutionFolderPath").Text = outDir;
                    Assert.True(page.TryLeavePage(out reason));
                    form.Close();
                }

                // Without a device service the page takes any named device; the conversion asks for its platform.
                services[typeof(SDeviceInfoService)] = new Devices();
                engine.Run();

                // The fake solution is initialized once with the solution name, then committed.
                Assert.Equal(new[] { "init blink", "commit" }, engine.Made.Calls);
                var project = log.XmlDom.Root.Element("Project");
                Assert.Equal("blink", (string)project.Attribute("name"));
                // All log messages of the blink project, shown in full when the check below fails.
                var messages = project.Elements("LogEntry").Select(e => (string)e.Element("Message")).ToList();
                Assert.True(messages.Contains("Completed : Copying Files"), string.Join("\n", messages));
                Assert.Contains("Source Project Path: " + Path.Combine(blink, ".project"), messages);
                // The toolchain settings were read, because the installed 32-bit GCC toolchain
                // matched the compiler named in the .cproject.
                Assert.DoesNotContain("Skipped reading Toolchain Settings from source project. It is either invalid or not provided.", messages);
                // main.c is copied into the project's src folder below the output folder.
                Assert.True(File.Exists(Path.Combine(outDir, "blink", "src", "main.c")));
                Assert.False(File.Exists(Path.Combine(outDir, "blink", "src", "old.c")));
                Assert.False(Directory.Exists(Path.Combine(outDir, "blink", "Debug")));
            }
            finally
            {
                // Resets the static toolchain service so later tests do not see this test's one.
                AVR32ToAVRStudio5ToolChainGenerator.SetToolchainService(null);
                Directory.Delete(ws, true);
            }
        }
    }
}
