/*
 * Exercises the project model built from a registered template. AvrProjectFactory is cleared and
 * given one template whose $safeprojectname$ placeholder is replaced on creation. The test then
 * reads and sets properties, replaces the source items from a SourceTree and saves the project
 * twice. The factory is used through static members, so Clear runs first to leave only this
 * template.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Xunit;

namespace Tests.ProjectSystem
{
    public class ProjectFileTests
    {
        /// <summary>
        /// An MSBuild project with an all-zero GUID, a placeholder name, device ATmega8, empty
        /// output name and extension, language C, an Old toolchain block and one compile item.
        /// </summary>
        private const string Template =
            "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">" +
            "<PropertyGroup><ProjectGuid>{00000000-0000-0000-0000-000000000000}</ProjectGuid><Name>$safeprojectname$</Name>" +
            "<avrdevice>ATmega8</avrdevice><OutputFileName /><OutputFileExtension /><Language>C</Language>" +
            "<ToolchainSettings><Old /></ToolchainSettings></PropertyGroup>" +
            "<ItemGroup><Compile Include=\"template.c\"><SubType>compile</SubType></Compile></ItemGroup></Project>";

        [Fact]
        public void ReadsAndChangesTheItemsAndPropertiesOfATemplateProject()
        {
            AvrProjectFactory.Clear();
            AvrProjectFactory.Register(new ProjectCreationData("GccApplication", ".cproj", Template,
                new Dictionary<string, string> { { "$safeprojectname$", "Blink & Co" } }));
            var project = AvrProjectFactory.Create("GccApplication");

            Assert.Equal("Blink & Co", project.GetValue("PropertyGroup", "Name"));
            Assert.Equal(new[] { "template.c" }, project.GetSourceFiles());

            project.SetDeviceName("ATmega328P");
            // The file name is split into "blink" and ".hex", as the asserts below show.
            project.SetOutputFileName("blink.hex");
            // A null language leaves the template's "C" in place.
            project.SetLanguage(null);
            // A property the template lacks reads back as an empty string after this call.
            project.SetPropertyValue("NotInTemplate", "x");
            project.SetToolChainInfo("<AvrGcc><avrgcc.compiler.optimization.level>-Os</avrgcc.compiler.optimization.level></AvrGcc>");
            Assert.Equal("ATmega328P", project.GetValue("PropertyGroup", "avrdevice"));
            Assert.Equal("blink", project.GetValue("PropertyGroup", "OutputFileName"));
            Assert.Equal(".hex", project.GetValue("PropertyGroup", "OutputFileExtension"));
            Assert.Equal("C", project.GetValue("PropertyGroup", "Language"));
            Assert.Equal("", project.GetValue("PropertyGroup", "NotInTemplate"));
            // GetValue takes a path of element names, here reaching into the toolchain XML that
            // was just set.
            Assert.Equal("-Os", project.GetValue("PropertyGroup", "ToolchainSettings", "AvrGcc", "avrgcc.compiler.optimization.level"));

            // The source tree replaces the template's items: sources compile, other files do not,
            // and a linked file is included by its link path.
            var linked = new FileNode(@"..\common\board.h") { IsLink = true, LinkPath = @"common\board.h" };
            // An empty folder, a source file, a text file and a linked header outside the project
            // folder.
            var tree = new SourceTree(new SourceNode[] { new FolderNode("src", new SourceNode[0]), new FileNode("main.c"), new FileNode("readme.txt"), linked });
            project.SetSourceTree(tree);
            // Only Compile items are listed, and the linked header is listed by its link path.
            Assert.Equal(new[] { "main.c", @"common\board.h" }, project.GetSourceFiles());
            Assert.Equal("src", project.GetValue("ItemGroup", "Folder/@Include"));
            Assert.Equal("readme.txt", project.GetValue("ItemGroup", "None/@Include"));
            // The second Compile item's Link element keeps the real relative path of the linked
            // file.
            Assert.Equal(@"..\common\board.h", project.GetValue("ItemGroup", "Compile[2]/vsproj:Link"));

            // Each saved copy gets a project GUID of its own.
            var first = new StringWriter();
            var second = new StringWriter();
            project.Save(first);
            project.Save(second);
            Assert.DoesNotContain("{00000000-0000-0000-0000-000000000000}", first.ToString());
            // Two saves of the same project differ in their GUIDs.
            Assert.NotEqual(Guid(first.ToString()), Guid(second.ToString()));
        }

        /// <summary>
        /// Returns the text between the first ProjectGuid start and end tags of the saved XML.
        /// </summary>
        private static string Guid(string xml)
        {
            int start = xml.IndexOf("<ProjectGuid>") + "<ProjectGuid>".Length;
            return xml.Substring(start, xml.IndexOf("</ProjectGuid>") - start);
        }
    }
}
