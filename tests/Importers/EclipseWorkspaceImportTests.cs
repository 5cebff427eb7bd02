using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using Xunit;

namespace Tests.Importers
{
    public class EclipseWorkspaceImportTests
    {
        private static void WriteProject(string workspace, string name, string natures, bool withCProject)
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
            if (withCProject)
            {
                File.WriteAllText(Path.Combine(dir, ".cproject"), "<?xml version='1.0'?><cproject/>");
            }
        }

        [Fact]
        public void Workspace_lists_its_projects_and_reports_the_ones_it_cannot_import()
        {
            var ws = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                WriteProject(ws, "blink", "<nature>com.teltarex.avr32.core.nature</nature><nature>org.eclipse.cdt.managedbuilder.core.managedBuildNature</nature><nature>org.eclipse.cdt.core.ccnature</nature>", true);
                WriteProject(ws, "plain", "<nature>org.eclipse.cdt.core.cnature</nature>", true);
                WriteProject(ws, "half", "<nature>org.eclipse.cdt.managedbuilder.core.managedBuildNature</nature>", false);

                var projects = new EclipseWorkspace(new DirectoryInfo(ws)).GetProjects().ToDictionary(p => p.ProjectDirectoryInfo.Name);

                var blink = projects["blink"];
                Assert.False(blink.ProjectInformation.IsInvalidProject);
                Assert.True(blink.ProjectInformation.IsCppProject);
                Assert.Equal("blink", blink.ProjectName);
                Assert.Equal("Debug", blink.ActiveConfiguration);
                Assert.Equal(new[] { "common" }, blink.ProjectReferences);
                Assert.Equal("board.c", blink.LinkedFiles.Single().Item2.Split('/').Last());

                Assert.Equal("Unsupported Project Nature", projects["plain"].ProjectInformation.InvalidProjectReason);
                Assert.Equal("Unsupported AVR32 Project directory", projects["half"].ProjectInformation.InvalidProjectReason);
            }
            finally
            {
                Directory.Delete(ws, true);
            }
        }
    }
}
