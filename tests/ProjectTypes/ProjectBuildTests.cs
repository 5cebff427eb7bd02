/*
 * Builds small projects end to end through the project types' targets and tasks, then checks the
 * output files and the error-list entries. Each test first calls ProjectFolder, which returns the
 * folder and also registers a make builder service on the global ATServiceProvider, so order
 * matters: services set before it become its parent, and services set after it wrap it. C projects
 * go through BuildC, which evaluates the project with MSBuild and runs the compile and verify
 * tasks directly on a BuildEngine. Assembler projects are built by MSBuild itself, with the logger
 * passed to Build. ErrorList supplies the TaskProvider whose Tasks the tests read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;
using ProjectImport.Core.Framework;
using Teltarex.VsIde.AvrStudio.MakeBuilderService;
using Teltarex.VsIde.AvrStudio.Project.Assembler;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Compiler;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Tests.GccToolchains;
using Tests.Packs;
using Xunit;

namespace Tests.ProjectTypes
{
    /// <summary>
    /// A user's project built the way the project system builds it: MSBuild loads the project, which
    /// imports the project type's targets; their tasks run make or the assembler; the project type's
    /// build logger puts the diagnostics on the error list.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class ProjectBuildTests
    {
        // The project types' assemblies and the targets files shipped beside them (not their shadow copies).
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(RunCompilerTask).Assembly.CodeBase).LocalPath);

        // MSBuild runs from the tests' folder (not from a shadow copy), where the project types'
        // targets are, as it runs from the project system's folder in the program.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RunMSBuildFromTheTestsFolder()
        {
            // A module initializer runs once, before any test, so Collection finds the variable
            // already set and leaves it. Reading Bin here also runs this class's static
            // initializer early.
            Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", Path.Combine(Bin, "Microsoft.Build.dll"));
        }

        /// <summary>
        /// The host's tool folder sits inside the project folder, so its parent directory is used.
        /// </summary>
        private static string ProjectFolder(GccHost host)
        {
            return ProjectFolder(Path.GetDirectoryName(host.ToolFolder));
        }

        /// <summary>
        /// Returns folder unchanged; the call exists for its side effect on the global provider.
        /// The new container takes the current provider as its parent, so every other service still
        /// resolves. Each call stacks one more container on top, which is why tests sharing the
        /// provider run in one xUnit collection and are never run in parallel.
        /// </summary>
        internal static string ProjectFolder(string folder)
        {
            // make and the GNU shell utilities of the system take the makefile builder's settings.
            var options = (MakeFileBuilderOptions)FormatterServices.GetUninitializedObject(typeof(MakeFileBuilderOptions));
            // The constructor is skipped, so only these two settings are set and every other field
            // keeps its default value.
            options.FullPathToMakeExecutable = "/usr/bin/make";
            options.ShellUtilsBasePath = "/bin";
            var services = new ServiceContainer(ATServiceProvider.GetServiceProvider());
            services.AddService(typeof(SMakeFileBuilderService), new MakeFileBuilderServiceImpl(options));
            ATServiceProvider.SetServiceProvider(services);
            return folder;
        }

        /// <summary>The assembler in the tool folder: its stand-in.</summary>
        private static void LinkAssembler(GccHost host)
        {
            // The paths are quoted so that spaces survive. WaitForExit makes sure the link exists
            // before any build looks for the tool.
            Process.Start("ln", "-s \"" + Path.Combine(Bin, "AvrAssembler", "avrasm2.exe") + "\" \"" + Path.Combine(host.ToolFolder, "avrasm2.exe") + "\"").WaitForExit();
        }

        private static ILogger AssemblerLogger(TaskProvider errorList)
        {
            // The engine is null, so Logger does not call Initialize; MSBuild initializes this
            // logger when it is passed to Build.
            return Logger(typeof(Teltarex.VsIde.AvrStudio.Project.Assembler.RunAssemblerTask), "Teltarex.VsIde.AvrStudio.Project.Assembler.AssemblerBuildLogger", null,
                null, errorList, null, "com.Teltarex.AVRAssembler", "Native", "Assembler");
        }

        /// <summary>
        /// Writes a project file whose fixed properties come first, followed by properties, which
        /// is inserted as raw XML and so must be a well-formed fragment. Each source becomes one
        /// Compile item; for example, "main.c" and "led.c" give two items. The targets file is
        /// imported by its absolute path under Bin.
        /// </summary>
        private static string WriteProject(string folder, string name, string targets, string properties, params string[] sources)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "<Project DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n"
                + "<PropertyGroup><ToolchainFlavour>Native</ToolchainFlavour><OutputType>Executable</OutputType><avrdevice>ATmega328P</avrdevice>" + properties + "</PropertyGroup>\n"
                + "<ItemGroup>" + string.Concat(sources.Select(s => "<Compile Include=\"" + s + "\" />")) + "</ItemGroup>\n"
                + "<Import Project=\"" + Path.Combine(Bin, targets) + "\" />\n</Project>\n");
            return path;
        }

        /// <summary>A project made from a shipped New Project template, its parameters replaced as the host replaces them.</summary>
        internal static string FromTemplate(string template, string path, Dictionary<string, string> replacements)
        {
            // Each pair replaces every occurrence of its key in turn, in the dictionary's order,
            // so a value containing a later key is replaced again.
            string text = File.ReadAllText(Path.Combine(Bin, "ProjectTemplates", template));
            File.WriteAllText(path, replacements.Aggregate(text, (t, r) => t.Replace(r.Key, r.Value)));
            return path;
        }

        /// <summary>A project type's build logger (internal to it), as its project node makes it.</summary>
        private static ILogger Logger(Type anyOfTheProjectType, string name, BuildEngine engine, params object[] arguments)
        {
            // The type is looked up by its full name in the project type's assembly, and NonPublic
            // lets Activator use a constructor that is not public. A wrong name makes GetType
            // return null, and creation then fails.
            var logger = (ILogger)Activator.CreateInstance(anyOfTheProjectType.Assembly.GetType(name), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
            // When tasks run outside MSBuild, nothing else would call Initialize, so the logger
            // attaches to the engine's events here.
            if (engine != null)
            {
                logger.Initialize(engine);
            }
            return logger;
        }

        private static ProjectCollection Collection()
        {
            // MSBuild finds its toolset beside the assembly the variable names: no MSBuild.exe runs here.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MSBUILD_EXE_PATH")))
            {
                // Points MSBuild at the Microsoft.Build assembly already loaded, for the case
                // where the variable is still empty.
                Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", typeof(ProjectCollection).Assembly.Location);
            }
            return new ProjectCollection();
        }

        /// <summary>
        /// The Build target of a GCC project. MSBuild evaluates the project and its targets, but can't
        /// load the GCC tasks under Mono (it reads every type of their assembly, and that holds WPF
        /// controls, whose framework Mono lacks): the engine runs them as the target hands them over.
        /// </summary>
        internal static bool BuildC(string projectFile, BuildEngine engine)
        {
            // The collection is disposed when this returns, unloading the project; the task
            // results have already been computed by then.
            using (var collection = Collection())
            {
                // The host builds a configuration of the project: its Debug one.
                ProjectInstance project = collection.LoadProject(projectFile, new Dictionary<string, string> { { "Configuration", "Debug" } }, null).CreateProjectInstance();
                // GetPropertyValue returns an empty string for a property that is not defined, so
                // a missing property reaches the tasks as "", not null.
                Func<string, string> p = project.GetPropertyValue;
                // Every input comes from the evaluated project, so whatever the targets compute
                // from Configuration=Debug, such as the output name, is what the task sees.
                // ProjectItemInstance implements ITaskItem, which lets the Compile and Folder
                // items be passed through unchanged.
                var compile = new RunCompilerTask
                {
                    BuildEngine = engine, Project = p("MSBuildProjectName"), ProjectFile = p("MSBuildProjectFullPath"), Directory = p("MSBuildProjectDirectory"),
                    Configuration = p("Configuration"), ToolchainName = p("ToolchainName"), ToolchainFlavour = p("ToolchainFlavour"), ToolchainSettings = p("ToolchainSettings"), Language = p("Language"),
                    OutputType = p("OutputType"), OutputFileName = p("OutputFileName"), OutputFileExtension = p("OutputFileExtension"), AvrDevice = p("avrdevice"),
                    ContentList = project.GetItems("Compile").ToArray<ITaskItem>(), FolderList = project.GetItems("Folder").ToArray<ITaskItem>(),
                };
                // Reuses the compile task's values so that both tasks refer to the same output
                // file.
                var verify = new RunOutputFileVerifyTask
                {
                    BuildEngine = engine, Project = compile.Project, Directory = compile.Directory, Configuration = compile.Configuration,
                    ToolchainName = compile.ToolchainName, ToolchainFlavour = compile.ToolchainFlavour, Language = compile.Language,
                    OutputType = compile.OutputType, OutputFileName = compile.OutputFileName, OutputFileExtension = compile.OutputFileExtension, AvrDevice = compile.AvrDevice,
                };
                // The && means verification runs only after a successful compile; a failure in
                // either task makes the build false.
                return compile.Execute() && verify.Execute();
            }
        }

        private static ILogger GccLogger(BuildEngine engine, TaskProvider errorList, string folder)
        {
            // Given the engine, so it is initialized here. Its output folder is folder/Debug,
            // where make runs and writes its outputs.
            return Logger(typeof(RunCompilerTask), "Teltarex.VsIde.AvrStudio.Project.Gcc.AvrGccBuildLogger", engine,
                null, errorList, null, Path.Combine(folder, "Debug"), "com.Teltarex.AVRGCC8.C", "Native", "C");
        }

        /// <summary>The error list as the shell keeps it: a task provider registered with the task list.</summary>
        private static TaskProvider ErrorList()
        {
            // TaskProvider looks up SVsTaskList in this container and registers itself there;
            // TaskList below accepts that registration.
            var services = new ServiceContainer();
            services.AddService(typeof(SVsTaskList), new TaskList());
            return new TaskProvider(services);
        }

        /// <summary>
        /// Answers the task list calls TaskProvider makes: registration returns cookie 1, refreshes
        /// succeed without effect, and enumeration and custom categories return E_NOTIMPL. The
        /// provider's own Tasks collection is therefore the only record of what was reported.
        /// </summary>
        private sealed class TaskList : SVsTaskList, IVsTaskList
        {
            public int RegisterTaskProvider(IVsTaskProvider pProvider, out uint pdwProviderCookie) { pdwProviderCookie = 1; return VSConstants.S_OK; }
            public int UnregisterTaskProvider(uint dwProviderCookie) => VSConstants.S_OK;
            public int RefreshTasks(uint dwProviderCookie) => VSConstants.S_OK;
            public int UpdateProviderInfo(uint dwProviderCookie) => VSConstants.S_OK;
            public int AutoFilter(VSTASKCATEGORY cat) => VSConstants.S_OK;
            public int AutoFilter2(ref Guid guidCustomView) => VSConstants.S_OK;
            public int DumpOutput(uint dwReserved, VSTASKCATEGORY cat, Microsoft.VisualStudio.OLE.Interop.IStream pstmOutput, out int pfOutputWritten) { pfOutputWritten = 0; return VSConstants.S_OK; }
            public int EnumTaskItems(out IVsEnumTaskItems ppenum) { ppenum = null; return VSConstants.E_NOTIMPL; }
            public int RegisterCustomCategory(ref Guid guidCat, uint dwSortOrder, VSTASKCATEGORY[] pCat) => VSConstants.E_NOTIMPL;
            public int UnregisterCustomCategory(VSTASKCATEGORY catAssigned) => VSConstants.E_NOTIMPL;
            public int SetSilentOutputMode(int fSilent) => VSConstants.S_OK;
        }

        /// <summary>
        /// Appended after WriteProject's fixed properties, this selects the GCC C toolchain and the
        /// C language.
        /// </summary>
        private const string CProject = "<ToolchainName>com.Teltarex.AVRGCC8.C</ToolchainName><Language>C</Language>";

        [Fact]
        public void ACProjectOfTwoSourcesBuildsIntoAnElfAndAHexFile()
        {
            using (var host = new GccHost())
            {
                string folder = ProjectFolder(host);
                // main only declares toggle, so the link succeeds only if led.c is compiled and
                // linked alongside it.
                File.WriteAllText(Path.Combine(folder, "main.c"), "void toggle(void);\nint main(void) { for (;;) toggle(); }\n");
                File.WriteAllText(Path.Combine(folder, "led.c"), "#include <avr/io.h>\nvoid toggle(void) { PORTB ^= 1; }\n");
                string project = WriteProject(folder, "Blink.cproj", "AvrGcc.targets", CProject, "main.c", "led.c");
                var errorList = ErrorList();
                var engine = new BuildEngine();
                // Created before BuildC so that it is attached to the engine while the tasks run;
                // the test reads its results only through errorList.
                GccLogger(engine, errorList, folder);

                Assert.True(BuildC(project, engine));

                // Empty checks every category, so warnings would fail this test as well as errors.
                Assert.Empty(errorList.Tasks);
                Assert.True(File.Exists(Path.Combine(folder, "Debug", "Blink.elf")));
                // Each Intel HEX record starts with a colon, so the first character shows the file
                // holds HEX records.
                Assert.StartsWith(":", File.ReadAllText(Path.Combine(folder, "Debug", "Blink.hex")));
            }
        }

        [Fact]
        public void ASourceThatDoesNotCompileFailsTheBuildWithItsErrorOnTheList()
        {
            using (var host = new GccHost())
            {
                string folder = ProjectFolder(host);
                // x is used on the third source line without a declaration.
                File.WriteAllText(Path.Combine(folder, "main.c"), "int main(void)\n{\n  return x;\n}\n");
                string project = WriteProject(folder, "Broken.cproj", "AvrGcc.targets", CProject, "main.c");
                var errorList = ErrorList();
                var engine = new BuildEngine();
                GccLogger(engine, errorList, folder);

                Assert.False(BuildC(project, engine));

                // Warnings may come before the error, so the first entry in the Error category is
                // selected; First throws if there is none.
                var error = errorList.Tasks.Cast<ErrorTask>().First(t => t.ErrorCategory == TaskErrorCategory.Error);
                Assert.Contains("undeclared", error.Text);
                // make runs in the output folder: the file is named from there.
                Assert.Equal(Path.Combine(folder, "main.c"), Path.GetFullPath(Path.Combine(folder, "Debug", error.Document)));
                Assert.Equal(2, error.Line);
                // A failed compile leaves no linked output.
                Assert.False(File.Exists(Path.Combine(folder, "Debug", "Broken.elf")));
            }
        }

        [Fact]
        public void ANewCProjectBuildsFromItsTemplate()
        {
            using (var host = new GccHost())
            {
                string folder = ProjectFolder(host);
                // The template's own source is used, so the build checks the shipped main.c
                // together with the shipped project file.
                File.Copy(Path.Combine(Bin, "ProjectTemplates", "GccCExecutable", "main.c"), Path.Combine(folder, "main.c"));
                // The wizard's replacements for the device chosen: its call to the project file customizer.
                var replacements = new Dictionary<string, string> { { "$safeprojectname$", "Blink" } };
                // The dictionary is passed by ref; the customizer's entries for the device are
                // added to it before FromTemplate applies them.
                ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref replacements, "ATmega328P", false);
                string project = FromTemplate(Path.Combine("GccCExecutable", "GccCExecutable.cproj"), Path.Combine(folder, "Blink.cproj"), replacements);

                // No logger is attached; only the tasks' results decide the outcome.
                Assert.True(BuildC(project, new BuildEngine()));
                Assert.StartsWith(":", File.ReadAllText(Path.Combine(folder, "Debug", "Blink.hex")));
            }
        }

        [Fact]
        public void AnXC8ProjectBuildsFromItsTemplateSettingsIntoItsHexAndEepFilesThatItsCleanRemoves()
        {
            using (new Tests.XC8.XC8Host())
            {
                // A GUID in "N" format, 32 hex digits with no hyphens, gives each run its own
                // folder. ProjectFolder is called only for its make service.
                string folder = ProjectFolder(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xc8-project-" + Guid.NewGuid().ToString("N"))).FullName);
                // start is placed in the EEPROM section with the value 1. Because main reads it,
                // the variable is kept and appears in the .eep file.
                File.WriteAllText(Path.Combine(folder, "main.c"), "#include <avr/eeprom.h>\nuint8_t EEMEM start = 1;\nint main(void) { return eeprom_read_byte(&start); }\n");
                // The same targets file is used with another toolchain name; the toolchain name
                // decides which toolchain builds the project.
                string project = WriteProject(folder, "App.cproj", "AvrGcc.targets", "<ToolchainName>com.norvador.xc8</ToolchainName><Language>C</Language>", "main.c");

                Assert.True(BuildC(project, new BuildEngine()));

                string hex = Path.Combine(folder, "Debug", "App.hex");
                Assert.StartsWith(":", File.ReadAllText(hex));
                // An Intel HEX record holding one data byte at address 0 with the value 01, which
                // is start's initial value.
                Assert.StartsWith(":0100000001", File.ReadAllText(Path.Combine(folder, "Debug", "App.eep")));
                // The project's clean runs the makefile's clean target in the output folder.
                Process.Start(new ProcessStartInfo("make", "clean") { WorkingDirectory = Path.Combine(folder, "Debug"), UseShellExecute = false }).WaitForExit();
                // The clean target removed the HEX file the build had written.
                Assert.False(File.Exists(hex));
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ANewXC8ProjectBuildsFromItsTemplateIntoItsHexAndAMapFileNamedAfterIt()
        {
            using (new Tests.XC8.XC8Host())
            {
                // A fresh temporary folder is used, as in the previous test.
                string folder = ProjectFolder(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xc8-project-" + Guid.NewGuid().ToString("N"))).FullName);
                string template = Path.Combine(Bin, "ProjectTemplates", "xc8cprojecttemplate");
                File.Copy(Path.Combine(template, "main.c"), Path.Combine(folder, "main.c"));
                // The template's parameters, and the wizard's replacements for the device chosen (its device page is WPF: the wizard isn't constructed).
                XNamespace vs = "http://schemas.microsoft.com/developer/vstemplate/2005";
                // Maps each CustomParameter's Name to its Value; ToDictionary throws if the
                // template repeats a name.
                var replacements = XDocument.Load(Path.Combine(template, "xc8cprojecttemplate.vstemplate")).Descendants(vs + "CustomParameter").ToDictionary(p => (string)p.Attribute("Name"), p => (string)p.Attribute("Value"));
                // Sets the project name after the template's own parameters, so this value
                // overrides any template value for the same key.
                replacements["$safeprojectname$"] = "Blink";
                // Invoked on an object whose constructor has not run. The dictionary is a
                // reference, so the entries the method adds appear in replacements.
                typeof(XC8ProjectWizard.ProjectWizard).GetMethod("PerformCustomChangesToProjectFile", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(FormatterServices.GetUninitializedObject(typeof(XC8ProjectWizard.ProjectWizard)), new object[] { replacements, "ATmega328P" });
                string project = FromTemplate(Path.Combine("xc8cprojecttemplate", "XC8Project.cproj"), Path.Combine(folder, "Blink.cproj"), replacements);

                Assert.True(BuildC(project, new BuildEngine()));

                Assert.StartsWith(":", File.ReadAllText(Path.Combine(folder, "Debug", "Blink.hex")));
                // Both outputs take the project's name, Blink, from the replaced template.
                Assert.True(File.Exists(Path.Combine(folder, "Debug", "Blink.map")));
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnAssemblerProjectBuildsItsEntryFile()
        {
            using (var host = new GccHost())
            {
                string folder = ProjectFolder(host);
                // The tool folder needs the assembler before the build looks for it.
                LinkAssembler(host);
                File.WriteAllText(Path.Combine(folder, "main.asm"), ".device ATmega328P\n.org 0\n  ldi r16, 0x20\n  out 0x04, r16\nloop:\n  rjmp loop\n");
                // $(MSBuildProjectDirectory) is expanded by MSBuild when it evaluates the project,
                // so EntryFile becomes main.asm's absolute path.
                string project = WriteProject(folder, "Beep.asmproj", "Assembler.targets",
                    "<ToolchainName>com.Teltarex.AVRAssembler</ToolchainName><Language>Assembler</Language><EntryFile>$(MSBuildProjectDirectory)/main.asm</EntryFile>"
                    + "<ToolchainSettings><AvrAssembler /></ToolchainSettings>", "main.asm");
                var errorList = ErrorList();

                // The assembler's tasks load into MSBuild, which builds the project with the project type's logger.
                using (var collection = Collection())
                {
                    // Unlike BuildC, MSBuild loads and runs the assembler tasks itself and calls
                    // Initialize on the logger.
                    Assert.True(collection.LoadProject(project).Build("Build", new[] { AssemblerLogger(errorList) }));
                }

                // Only errors fail the test; warnings from the assembler are allowed here.
                Assert.DoesNotContain(errorList.Tasks.Cast<ErrorTask>(), t => t.ErrorCategory == TaskErrorCategory.Error);
                Assert.StartsWith(":", File.ReadAllText(Path.Combine(folder, "Debug", "Beep.hex")));
            }
        }

        /// <summary>The import's assembler project, saved as the solution saves it (the shell's solution is not here).</summary>
        private sealed class AssemblerImport : Teltarex.VsIde.AvrStudio.Project.Assembler.AVRAssemblerConversionTarget
        {
            /// <summary>
            /// The base constructor is given nulls, so this project is built only from settings and
            /// from the calls the test makes.
            /// </summary>
            public AssemblerImport(ConversionSettings settings) : base(null, settings, null) { }

            public string Save()
            {
                // The file is named from the project the base class created, in the folder from
                // ConversionSettings.
                string path = Path.Combine(ConversionSettings.ProjectPath, Project.Name + Project.Extension);
                using (var writer = new StreamWriter(path))
                {
                    // Disposing the writer flushes it, so the file is complete before the path is
                    // returned.
                    Project.Save(writer);
                }
                return path;
            }
        }

        [Fact]
        public void ImportedProjectsHaveTheirBuildAndAnAssemblerOneBuildsWithTheAssembler()
        {
            using (var host = new GccHost())
            {
                string folder = ProjectFolder(host);
                LinkAssembler(host);
                File.WriteAllText(Path.Combine(folder, "main.asm"), ".device ATmega328P\n.org 0\nloop:\n  rjmp loop\n");

                // The import's project made from the general settings of an assembler .aps, then saved.
                Teltarex.VsIde.AvrStudio.Project.Assembler.AvrProjectFactoryRegistrar.Register();
                // ProjectPath is the folder where Save writes the project and where the build's
                // Debug folder ends up.
                var import = new AssemblerImport(new ConversionSettings { ProjectPath = folder });
                import.CreateProject();
                import.UpdateGeneralSettings(new ProjectImporter.Core.ProjectConfig.AVRStudio5GeneralSettings
                {
                    ProjectName = "beep", DeviceName = "ATmega328P", ToolName = "com.teltarex.avrdbg.tool.simulator", OutputFile = "beep.obj", Language = "ASSEMBLY",
                });
                var errorList = ErrorList();
                using (var collection = Collection())
                {
                    // Save must come after UpdateGeneralSettings, because the saved file carries
                    // the project name "beep" that names beep.hex.
                    Assert.True(collection.LoadProject(import.Save()).Build("Build", new[] { AssemblerLogger(errorList) }));
                }

                Assert.StartsWith(":", File.ReadAllText(Path.Combine(folder, "Debug", "beep.hex")));

                // The GCC import's project has its Build target too.
                Teltarex.VsIde.AvrStudio.Project.Gcc.AvrProjectFactoryRegistrar.Register();
                // The factory's default GCC project is saved without settings from any import.
                using (var writer = new StreamWriter(Path.Combine(folder, "blink.cproj")))
                {
                    AvrProjectFactory.Create(Teltarex.VsIde.AvrStudio.Project.Gcc.AvrProjectFactoryRegistrar.Gcc8ProjectType).Save(writer);
                }
                using (var collection = Collection())
                {
                    // Nothing is built here; the test checks only that the saved project, once
                    // evaluated, defines a Build target.
                    Assert.True(collection.LoadProject(Path.Combine(folder, "blink.cproj")).Targets.ContainsKey("Build"));
                }
            }
        }

        [Fact]
        public void ANewAssemblerProjectIncludesItsDevicesHeaderFromThePack()
        {
            using (var host = new GccHost())
            using (var packs = new PackHost())
            {
                // The pack repository holds the pack shipped with the program.
                packs.InstallShipped();
                // The pack's header, not the assembler's own file of that name, is the one included.
                File.AppendAllText(Path.Combine(PackHost.Repository, "Teltarex", "Devices_DFP", "1.0.0", "avrasm", "inc", "m328Pdef.inc"), ".equ LED = 5\n");
                // These provider changes come before ProjectFolder, so its container wraps them as
                // its parent and they stay reachable.
                packs.AddDeviceService();
                ATServiceProvider.SetServiceProvider(new Tests.ProjectSystem.ProjectReloadTests.Toolchains(host, ATServiceProvider.GetServiceProvider()));
                string folder = ProjectFolder(host);
                LinkAssembler(host);
                // The wizard's replacements for the device chosen (its device page is WPF: the wizard isn't constructed).
                var wizard = (AssemblerProjectWizard)FormatterServices.GetUninitializedObject(typeof(AssemblerProjectWizard));
                // Sets the device directly, because the skipped constructor left State unset.
                wizard.State = new AvrWizardState { Device = "ATmega328P" };
                var replacements = new Dictionary<string, string> { { "$safeprojectname$", "Beep" } };
                // The method fills replacements in place with the values for the device in State.
                typeof(AssemblerProjectWizard).GetMethod("PerformCustomChangesToProjectFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard, new object[] { replacements });
                // The replaced project file is written to folder; it serves as the template that
                // Load clones below.
                string template = FromTemplate(Path.Combine("AssemblerProject", "AssemblerProject.asmproj"), Path.Combine(folder, "AssemblerProject.asmproj"), replacements);
                // The project goes one level down, in folder/Beep, and its source and outputs live
                // there.
                string projectFolder = Directory.CreateDirectory(Path.Combine(folder, "Beep")).FullName;
                // Neither .device nor .include: the device's header comes first.
                File.WriteAllText(Path.Combine(projectFolder, "main.asm"), ".org 0\n  ldi r16, 0x20\n  out DDRB, r16\n  sbi PORTB, LED\nloop:\n  rjmp loop\n");
                Teltarex.VsIde.AvrStudio.Project.CustomEditorSettingsContainer.SetPropertyValue(Teltarex.VsIde.AvrStudio.Project.CustomEditorSettingsContainer.SupportEncodingConversion, false);
                var node = new Teltarex.VsIde.AvrStudio.Project.Assembler.AssemblerNode(null);
                node.SetSite(new GccHost.NoServices());
                Guid iid = Guid.Empty;
                int canceled;
                // CPF_CLONEFILE makes Load create the project by copying the template into
                // projectFolder under the name Beep.
                node.Load(template, projectFolder, "Beep", (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE, ref iid, out canceled);
                // Any error the pack service reported while loading would mean the device's header
                // could not come from the pack.
                Assert.Empty(packs.Errors);

                var errorList = ErrorList();
                // Builds the node's own MSBuild project. The source uses DDRB, PORTB and LED with
                // no .include, so it assembles only if the device header is included first; LED
                // exists only in the pack's copy, which the test extended.
                Assert.True(node.BuildProject.Build("Build", new[] { AssemblerLogger(errorList) }));
                Assert.StartsWith(":", File.ReadAllText(Path.Combine(projectFolder, "Debug", "Beep.hex")));
            }
        }
    }
}
