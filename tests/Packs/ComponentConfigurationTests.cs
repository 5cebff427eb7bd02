/*
 * Tests that turn component descriptions into project actions and run them, and tests that save
 * and load project and board configurations as XML and JSON. Configuration and Component build
 * in-memory packs. Each component carries a device condition and files rooted in the test pack's
 * folder under PackHost.Repository, so every action test opens a PackHost first to put that folder
 * on disk. The action tests compute add and remove actions with AcmeActionBuilder. They either
 * check the actions' types and order, or run them against a DteProject wrapping a TestProject and
 * then read the project's folder, items and Release toolchain settings. The two serialization
 * tests need no host.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using Acme.Actions;
using Acme.Actions.ActionInfo.Add;
using Acme.Actions.ActionInfo.Remove;
using Acme.DataModel.Model;
using Acme.DataModel.Model.Filter;
using Xunit;

namespace Tests.Packs
{
    /// <summary>
    /// The collection name puts these tests in one xUnit collection with the other pack tests, so
    /// they run one at a time; they share the process-wide PackRepoDir variable and the single
    /// PackHost.Repository folder.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class ComponentConfigurationTests
    {
        /// <summary>
        /// The test pack's two components, each for the device its condition names.
        /// </summary>
        private static CmsisPackInfo Configuration(IDeviceDetails device)
        {
            // This is the folder of the installed 1.0.0 test pack, and each file's PackBasePath
            // points there, so a PackHost must have installed that version before the actions run.
            string packFolder = Path.Combine(PackHost.Repository, "Teltarex", "Test_DFP", "1.0.0");
            // The pack's device is the device passed in, the same one both components' filters are
            // given.
            var pack = new CmsisPackInfo { DeviceName = device.Dname };
            pack.Components.Add(Component("Device", "Startup", "ATtest1", device, new AcmeFile { Name = "config/startup.props", Category = AcmeFileCategoryEnum.Source, Attribute = AcmeFileAttributeEnum.Config, PackBasePath = packFolder }));
            pack.Components.Add(Component("Board", "Led", "ATtest2", device, new AcmeFile { Name = "board/led_conf.h", Category = AcmeFileCategoryEnum.Header, Attribute = AcmeFileAttributeEnum.Config, PackBasePath = packFolder }));
            return pack;
        }

        private static AcmeComponent Component(string cClass, string cGroup, string deviceName, IDeviceDetails device, AcmeFile file)
        {
            var condition = new AcmeCondition(deviceName);
            // The condition carries a single device filter, requiring Dname to equal deviceName.
            condition.RequireFilters.Add(new DeviceFilter(new Dictionary<string, string> { { "Dname", deviceName } }, device));
            // Every component is version 1.0.0 and starts with just the one file; callers may add
            // more to Files afterwards.
            var component = new AcmeComponent { Cclass = cClass, Cgroup = cGroup, Cversion = "1.0.0", AcmeCondition = condition };
            component.Files.Add(file);
            return component;
        }

        [Fact]
        public void ActionsAreBuiltForTheComponentsOfTheProjectDevice()
        {
            using (var host = new PackHost("1.0.0"))
            {
                host.AddDeviceService();
                var device = new DeviceDetails("ATtest2");
                // Checks that the device service resolved ATtest2 from the installed pack before
                // the actions depend on it.
                Assert.Equal(new[] { "TestFamily", "CORTEX-M0PLUS", "Teltarex", "ATtest2-XU" }, new[] { device.Dfamily, device.Dcore, device.Dvendor, device.Dvariant });
                CmsisPackInfo pack = Configuration(device);

                // With false the add list starts with a main-file removal; the last assertion
                // shows that true leaves that action out.
                var add = AcmeActionBuilder.ComputeAddActions(pack, device, false).ToList();
                var remove = AcmeActionBuilder.ComputeRemoveActions(pack).ToList();

                // The startup component is for ATtest1 and is filtered out; the LED's config header
                // is imported and the config folder goes on the include path.
                Assert.Equal(new[] { typeof(RemoveMainFileActionInfo), typeof(UseNewlibActionInfo), typeof(IncludeActionInfo), typeof(ImportActionInfo) }, add.Select(a => a.GetType()));
                // Index 3 is the import, fourth in the order asserted above.
                Assert.Equal("board/led_conf.h", ((ImportActionInfo)add[3]).File.Name);
                // Remove actions take only the pack, not the device; two come back, an include
                // removal and then a file removal.
                Assert.Equal(new[] { typeof(RemoveIncludeActionInfo), typeof(RemoveFileActionInfo) }, remove.Select(a => a.GetType()));
                Assert.Empty(AcmeActionBuilder.ComputeAddActions(pack, device, true).OfType<RemoveMainFileActionInfo>());
            }
        }

        [Fact]
        public void AddAndRemoveActionsRunOnTheProject()
        {
            using (var host = new PackHost("1.0.0"))
            using (var project = new TestProject("ATtest2"))
            {
                host.AddDeviceService();
                var device = new DeviceDetails("ATtest2");
                var pack = new CmsisPackInfo { DeviceName = "ATtest2" };
                string packFolder = Path.Combine(PackHost.Repository, "Teltarex", "Test_DFP", "1.0.0");
                // Unlike the header in Configuration, this one has no Config attribute, and a
                // second file of category Include named board is added so that folder reaches the
                // include path.
                var led = Component("Board", "Led", "ATtest2", device, new AcmeFile { Name = "board/led_conf.h", Category = AcmeFileCategoryEnum.Header, PackBasePath = packFolder });
                led.Files.Add(new AcmeFile { Name = "board", Category = AcmeFileCategoryEnum.Include, PackBasePath = packFolder });
                pack.Components.Add(led);
                var dte = new DteProject(project);
                string header = Path.Combine(project.ProjectFolder, "board", "led_conf.h");

                // With true no main-file removal is among the actions, as the first test shows;
                // this project has no main.c.
                foreach (var action in AcmeActionBuilder.ComputeAddActions(pack, device, true))
                {
                    // Actions run in the order they were computed, all against the same
                    // DteProject, so later ones act on the folders and items earlier ones made.
                    action.ActionExecutor.Execute(dte);
                }

                Assert.Equal("#define LED_PIN 5", File.ReadAllText(header).Trim());
                // Lists each top-level item's children as folder/name, which needs every top-level
                // item to be a folder, since a file item's ProjectItems is null; one folder,
                // board, holding led_conf.h, is expected.
                Assert.Equal(new[] { "board/led_conf.h" }, dte.ProjectItems.Cast<EnvDTE.ProjectItem>().SelectMany(f => f.ProjectItems.Cast<EnvDTE.ProjectItem>().Select(i => f.Name + "/" + i.Name)));
                // The include path is stored in Release's toolchain settings as the relative
                // ../board, unlike the absolute pack path in the library test.
                Assert.Contains("../board", project.GetProperty("ToolchainSettings", "Release"));

                foreach (var action in AcmeActionBuilder.ComputeRemoveActions(pack))
                {
                    action.ActionExecutor.Execute(dte);
                }

                // Removal undoes all three effects: the copied header is deleted, no project items
                // remain, and ../board leaves the settings.
                Assert.False(File.Exists(header));
                Assert.Empty(dte.ProjectItems.Cast<EnvDTE.ProjectItem>());
                Assert.DoesNotContain("../board", project.GetProperty("ToolchainSettings", "Release"));
            }
        }

        [Fact]
        public void LibraryComponentIsAddedWithItsRteHeaderAndRemoved()
        {
            using (var host = new PackHost("1.0.0"))
            using (var project = new TestProject("ATtest2"))
            {
                host.AddDeviceService();
                var device = new DeviceDetails("ATtest2");
                string packFolder = Path.Combine(PackHost.Repository, "Teltarex", "Test_DFP", "1.0.0");
                // A library file with Src board; the include entry asserted below is that folder
                // inside the pack, given as an absolute path.
                var led = Component("Board", "Led", "ATtest2", device, new AcmeFile { Name = "lib/libled.a", Src = "board", Category = AcmeFileCategoryEnum.Library, PackBasePath = packFolder });
                // Text the component contributes to RTE_Components.h.
                led.RteComponentsDotH = "#define RTE_BOARD_LED";
                var pack = new CmsisPackInfo { DeviceName = "ATtest2" };
                pack.Components.Add(led);
                var dte = new DteProject(project);
                // With false the add actions include the main-file removal, so a main.c is written
                // to the project folder and added as an item before they run.
                File.WriteAllText(Path.Combine(project.ProjectFolder, "main.c"), string.Empty);
                dte.ProjectItems.AddFromFile("main.c");
                string include = Path.Combine(packFolder, "board");

                foreach (var action in AcmeActionBuilder.ComputeAddActions(pack, device, false))
                {
                    action.ActionExecutor.Execute(dte);
                }

                // RTE_Components.h is generated under the project's config folder and holds the
                // component's define.
                Assert.Contains("#define RTE_BOARD_LED", File.ReadAllText(Path.Combine(project.ProjectFolder, "config", "RTE_Components.h")));
                Assert.Contains("libled.a", project.GetProperty("ToolchainSettings", "Release"));
                Assert.Contains(include, project.GetProperty("ToolchainSettings", "Release"));

                foreach (var action in AcmeActionBuilder.ComputeRemoveActions(pack))
                {
                    action.ActionExecutor.Execute(dte);
                }

                // After removal only the include path is checked.
                Assert.DoesNotContain(include, project.GetProperty("ToolchainSettings", "Release"));
            }
        }

        [Fact]
        public void ProjectConfigurationIsSavedAndLoadedAsXml()
        {
            var config = new AcmeProjectConfig
            {
                Device = "ATtest2",
                TopLevelComponents = new HashSet<AcmeProjectComponent> { new AcmeProjectComponent { Cclass = "Board", Cgroup = "Led", CVersion = "1.0.0" } },
                AcmeActionInfos = new HashSet<AcmeProjectActionInfo> { new AcmeProjectActionInfo { ActionType = FileActionType.File, Source = "config/led_conf.h", IsConfig = true, Hash = "ab12" } }
            };
            var serializer = new XmlSerializer(typeof(AcmeProjectConfig));
            var text = new StringWriter();

            serializer.Serialize(text, config);
            // The reader works from the written text, so this is a full write-then-read cycle
            // through XmlSerializer.
            var loaded = (AcmeProjectConfig)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Contains("<AcmeProjectConfig", text.ToString());
            Assert.Equal("ATtest2", loaded.Device);
            // HashSet.SetEquals compares elements with the loaded set's comparer, so this passes
            // only if the loaded components and action infos equal the originals by value, not by
            // reference.
            Assert.True(loaded.TopLevelComponents.SetEquals(config.TopLevelComponents));
            Assert.True(loaded.AcmeActionInfos.SetEquals(config.AcmeActionInfos));
        }

        [Fact]
        public void BoardConfigurationIsSavedAndLoadedAsJson()
        {
            var config = new AcmeJsonConfig
            {
                BoardIdentifier = "Test Board",
                DeviceIdentifier = "ATtest2",
                Version = "1.0",
                Functionalities = new List<Functionality> { new Functionality { Name = "LED", UserLabel = "LED0", ProjectType = "driver" } }
            };
            var serializer = new DataContractJsonSerializer(typeof(AcmeJsonConfig));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, config);
            string json = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            // WriteObject leaves the stream at its end, so without rewinding ReadObject would find
            // no data; ToArray above reads the whole buffer whatever the position.
            stream.Position = 0;
            var loaded = (AcmeJsonConfig)serializer.ReadObject(stream);

            // The member appears in the JSON as deviceIdentifier, not under the C# property name
            // DeviceIdentifier.
            Assert.Contains("\"deviceIdentifier\":\"ATtest2\"", json);
            Assert.Equal("LED0", loaded.Functionalities.Single().UserLabel);
            Assert.Equal("Test Board", loaded.BoardIdentifier);
        }
    }
}
