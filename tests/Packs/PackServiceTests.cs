/*
 * Tests the pack service against TestProjects: device listing across pack versions, component
 * lookup, and a component's life in a project through the component manager, from adding device
 * components through upgrade to removal. Each test builds a PackHost with the pack versions it
 * needs, sometimes installing a newer one partway through. It then checks the project folder, its
 * property table and the component store file the manager writes. Query builds component queries,
 * and Memories summarises a device's memory sizes as one string.
 */
using System;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services.Pack;
using Teltarex.ComponentManagerUI;
using Teltarex.ComponentManagerUI.ViewModel;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.ObvaFen.PackManagerService;
using Xunit;
using ComponentManager = Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager.ProjectComponentManager;

namespace Tests.Packs
{
    /// <summary>
    /// Shares the serial collection, since PackHost changes the process-wide PackRepoDir.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class PackServiceTests
    {
        private static ComponentQuery Query(string cClass, string cGroup, string device = null)
        {
            var conditions = new[]
            {
                new QueryCondition { ConditionType = QueryConditionType.ComponentClassAttr, Value = cClass },
                new QueryCondition { ConditionType = QueryConditionType.ComponentGroupAttr, Value = cGroup },
                new QueryCondition { ConditionType = QueryConditionType.DeviceAttr, Value = device }
            };
            // Conditions with a null value are dropped: Query("Device", "Startup") gives the class
            // and group conditions only, with no device condition.
            return new ComponentQuery { Conditions = conditions.Where(c => c.Value != null).ToArray() };
        }

        private static string Memories(PackDeviceInfo device)
        {
            // Program, data and EEPROM sizes joined by spaces, for example 16 1024 512.
            return string.Join(" ", device.Summary.ProgMemory.Value, device.Summary.DataMemory.Value, device.Summary.Eeprom.Value);
        }

        [Fact]
        public void DevicesAreListedWithTheirMemoriesFromTheNewestPack()
        {
            using (var host = new PackHost("1.0.0", "1.1.0"))
            {
                var devices = host.PackService.DeviceManager.Devices.ToDictionary(d => d.Name);

                // Both versions are installed, yet each device is listed once.
                Assert.Equal(new[] { "ATtest1", "ATtest2" }, devices.Keys.OrderBy(k => k));
                // Internal RAM alone gives the data size; flash in KiB.
                Assert.Equal("16 1024 512", Memories(devices["ATtest1"]));
                // Overlapping RAM and neighbouring EEPROM segments merge; mapped and external RAM are left out.
                Assert.Equal("64 6144 513", Memories(devices["ATtest2"]));
                Assert.Equal("CORTEX-M0PLUS", devices["ATtest2"].Summary.Architecture);
                // The device description and the pack path come from 1.1.0, the newer pack.
                Assert.EndsWith(Path.Combine("1.1.0", "atdf", "ATtest2.atdf"), devices["ATtest2"].XmlPath);
                Assert.EndsWith(Path.Combine("1.1.0", "Teltarex.Test_DFP.pdsc"), host.PackService.DeviceManager.GetPackPath("ATtest1"));
            }
        }

        [Fact]
        public void ComponentIsFoundInEveryPackVersion()
        {
            using (var host = new PackHost("1.0.0", "1.1.0"))
            {
                var finder = (PackComponentInfoFinder)host.PackService.ComponentInfoFinder;

                // Each found component is written as pack version/component version and sorted, so
                // the order the finder returns them in does not matter.
                var versions = finder.GetComponentInfoListFromAllPacks(Query("Device", "Startup")).Cast<IProjectComponent>()
                    .Select(c => c.PackVersion + "/" + c.CVersion).OrderBy(v => v);

                Assert.Equal(new[] { "1.0.0/1.0.0", "1.1.0/1.1.0" }, versions);
                Assert.True(finder.IsComponentAvailableInLatestPack(Query("Board", "Led")));
                Assert.False(finder.IsComponentAvailable(Query("Board", "Buzzer")));
            }
        }

        [Fact]
        public void ComponentIsAddedUpgradedAndRemoved()
        {
            using (var host = new PackHost("1.0.0"))
            using (var project = new TestProject("ATtest1"))
            {
                IProjectComponentManager manager = host.PackService.GetProjectComponentManager(project);
                // Device ATtest1 for a C executable.
                var device = new ComponentAttributeInfo("ATtest1", null, BuildOutputArtifactType.Executable, Language.C, null);
                string copy = Path.Combine(project.ProjectFolder, "Device_Startup", "startup.props");

                // With default settings the startup component's file is copied to Device_Startup
                // in the project, and its stack-size property is set.
                manager.AddDeviceComponents(device, new ComponentActionSetting());

                Assert.True(File.Exists(copy));
                Assert.Equal("0x100", project.GetProperty("StartupStackSize", "Debug"));
                Assert.Contains("<CVersion>1.0.0</CVersion>", File.ReadAllText(project.StoreFile));

                // The user edits the component's file; then the newer pack is installed.
                File.AppendAllText(copy, "<!-- edited -->");
                host.Install("1.1.0");
                IProjectComponent startup = manager.ProjectComponents.Single();
                // Once 1.1.0 is installed, the single component has two available versions and is
                // listed as needing an upgrade.
                Assert.Equal(2, manager.GetVersions(startup).Count());
                Assert.Equal(new[] { startup }, manager.UpgradeNeededComponents);

                // The approver backs up edited component files before the upgrade; the edited
                // startup.props is saved beside itself with a .studiobackup suffix.
                var approver = new ComponentVersionChangeApprover(new ProjectComponentModificationTracker(project, FileContentHashCalculator.GetHasher()),
                    new FileBackupHandler(project), new DummyComponentInfoDisplayManager("", ""));
                Assert.True(approver.Approve(manager.ProjectComponents, project));
                Assert.Contains("edited", File.ReadAllText(copy + ".studiobackup"));
                manager.UpgradeAllComponents(new ComponentActionSetting());

                Assert.Equal("1.1.0", manager.ProjectComponents.Single().CVersion);
                Assert.Equal("0x200", project.GetProperty("StartupStackSize", "Debug"));
                // The upgrade replaces the user's edit with the new pack's file, which is why the
                // backup was checked first.
                Assert.DoesNotContain("edited", File.ReadAllText(copy));
                Assert.Contains("<CVersion>1.1.0</CVersion>", File.ReadAllText(project.StoreFile));
                Assert.NotEmpty(project.GetProperty("ToolchainSettings", "Release"));

                // Removal undoes the add: the file is deleted, the property reads empty
                // (TestProject's value for a missing key), and the store file no longer names
                // Startup.
                manager.RemoveDeviceComponents(device, new ComponentActionSetting());

                Assert.False(File.Exists(copy));
                Assert.Equal(string.Empty, project.GetProperty("StartupStackSize", "Debug"));
                Assert.Empty(manager.ProjectComponentsPresentInProject);
                Assert.DoesNotContain("Startup", File.ReadAllText(project.StoreFile));
            }
        }

        [Fact]
        public void UpgradeKeepsTheUsersMainFile()
        {
            using (var host = new PackHost("1.0.0"))
            using (var project = new TestProject("ATtest1"))
            {
                IProjectComponentManager manager = host.PackService.GetProjectComponentManager(project);
                string main = Path.Combine(project.ProjectFolder, "main.c");

                // The settings the project node gives a new project's device components.
                manager.AddDeviceComponents(new ComponentAttributeInfo("ATtest1", null, BuildOutputArtifactType.Executable, Language.C, null),
                    new ComponentActionSetting(check: true, add: false, remove: false, upgrade: false, newProject: true));
                // The new-project settings also created main.c, containing return 0;.
                Assert.Contains("return 0;", File.ReadAllText(main));

                File.WriteAllText(main, "int main(void) { for (;;); }");
                host.Install("1.1.0");
                // Upgrading with default settings moves the component to 1.1.0, while the main.c
                // the user rewrote stays as written.
                manager.UpgradeAllComponents(new ComponentActionSetting());

                Assert.Equal("1.1.0", manager.ProjectComponents.Single().CVersion);
                Assert.Equal("int main(void) { for (;;); }", File.ReadAllText(main));
            }
        }

        [Fact]
        public void UseLatestMovesTheComponentToTheNewestPack()
        {
            using (var host = new PackHost("1.0.0"))
            using (var project = new TestProject("ATtest1"))
            {
                IProjectComponentManager manager = host.PackService.GetProjectComponentManager(project);
                manager.AddDeviceComponents(new ComponentAttributeInfo("ATtest1", null, BuildOutputArtifactType.Executable, Language.C, null), new ComponentActionSetting());
                host.Install("1.1.0");

                // The mode the component manager page sets for "Use latest".
                manager.UpdateComponentVersionMode(manager.ProjectComponents.Single(), new ComponentActionSetting(), VersionMode.LastKnownReleased);

                // Switching the version mode to LastKnownReleased moved the component to 1.1.0
                // without UpgradeAllComponents, and the version selector's view model then reports
                // Use latest.
                IProjectComponent startup = manager.ProjectComponents.Single();
                Assert.Equal("1.1.0", startup.CVersion);
                Assert.True(new ComponentVersionSelectorControlVM(manager, startup).UseLatestVersion);
            }
        }

        [Fact]
        public void ComponentForAnotherDeviceIsRefused()
        {
            using (var host = new PackHost("1.0.0"))
            using (var project = new TestProject("ATtest1"))
            {
                var manager = (ComponentManager)host.PackService.GetProjectComponentManager(project);

                // No Board/Led component matches the query for the project's device ATtest1, so
                // AddComponent throws a plain Exception.
                var error = Assert.Throws<Exception>(() => manager.AddComponent(Query("Board", "Led", project.DeviceName), new ComponentActionSetting()));

                Assert.Contains("No relevant components were found in installed packs", error.Message);
                // The same message also reaches the core host's error list.
                Assert.Contains(error.Message, host.Errors);
                // Nothing is copied for the refused component.
                Assert.False(Directory.Exists(Path.Combine(project.ProjectFolder, "Board_Led")));
            }
        }
    }
}
