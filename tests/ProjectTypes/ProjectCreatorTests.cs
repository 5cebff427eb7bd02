/*
 * Creates a project for a device through AvrGccProjectCreator in a temporary folder, then reads
 * the written XML back to check the device and the project GUID.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using Xunit;

namespace Tests.ProjectTypes
{
    public class ProjectCreatorTests
    {
        [Fact]
        public void TheCreatorWritesTheProjectForItsDevice()
        {
            // Each run gets its own folder; finally deletes it whether the asserts pass or fail.
            string dir = Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The returned path is the project file, named after the project with the
                // .avrgccproj extension.
                string path = AvrGccProjectCreator.CreateAvrGcc32Project(dir, "Blink", "AT32UC3A0512", "com.teltarex.avrdbg.tool.simulator");

                Assert.Equal(Path.Combine(dir, "Blink.avrgccproj"), path);
                XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
                XElement properties = XDocument.Load(path).Root.Element(ns + "PropertyGroup");
                Assert.Equal("AT32UC3A0512", (string)properties.Element(ns + "avrdevice"));
                Guid guid;
                // Checks only that the GUID parses, not its value.
                Assert.True(Guid.TryParse((string)properties.Element(ns + "ProjectGuid"), out guid));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
