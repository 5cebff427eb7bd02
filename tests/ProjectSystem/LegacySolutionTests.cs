/*
 * Converts a legacy .avrsln with two .avrgccproj projects and checks the .atsln and project files
 * written. The Blink project declares C++ and becomes a .cppproj under one project-type GUID. Lib
 * declares no language and becomes a .cproj under another. Names and project GUIDs are kept, and
 * the temp folder is deleted in finally.
 */
using System;
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.Management.SolutionFileUpgrader;
using Xunit;

namespace Tests.ProjectSystem
{
    public class LegacySolutionTests
    {
        [Fact]
        public void ALegacySolutionIsWrittenWithCAndCppProjects()
        {
            var dir = Path.Combine(Path.GetTempPath(), "avrsln-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Blink"));
            try
            {
                // The Language element decides that this project becomes a .cppproj.
                File.WriteAllText(Path.Combine(dir, "Blink", "Blink.avrgccproj"), "<Project><PropertyGroup><Language>C++</Language></PropertyGroup></Project>");
                File.WriteAllText(Path.Combine(dir, "Lib.avrgccproj"), "<Project><PropertyGroup /></Project>");
                var sln = Path.Combine(dir, "Blink.avrsln");
                // A header line and two Project/EndProject pairs. The output keeps that order, so
                // lines[1] and lines[3] are the two project lines.
                File.WriteAllLines(sln, new[]
                {
                    "Microsoft Visual Studio Solution File, Format Version 11.00",
                    "Project(\"{D1100916-62DA-4D80-A9B4-55A1E7CCEEB3}\") = \"Blink\", \"Blink\\Blink.avrgccproj\", \"{11111111-1111-1111-1111-111111111111}\"",
                    "EndProject",
                    "Project(\"{D1100916-62DA-4D80-A9B4-55A1E7CCEEB3}\") = \"Lib\", \"Lib.avrgccproj\", \"{22222222-2222-2222-2222-222222222222}\"",
                    "EndProject",
                });

                var upgrader = new AvrSlnFileUpgrader(sln);
                upgrader.CreateObvaFenSln();

                // The new solution sits beside the old one under the same base name with the
                // .atsln extension.
                Assert.Equal(Path.Combine(dir, "Blink.atsln"), upgrader.ObvaFenSlnFile);
                var lines = File.ReadAllLines(upgrader.ObvaFenSlnFile);
                Assert.Equal("Microsoft Visual Studio Solution File, Format Version 11.00", lines[0]);
                Assert.Equal("Project(\"{E66E83B9-2572-4076-B26E-6BE79FF3018A}\") = \"Blink\", \"Blink\\Blink.cppproj\", \"{11111111-1111-1111-1111-111111111111}\"", lines[1]);
                Assert.Equal("Project(\"{54F91283-7BC4-4236-8FF9-10F437C3AD48}\") = \"Lib\", \"Lib.cproj\", \"{22222222-2222-2222-2222-222222222222}\"", lines[3]);
                Assert.True(File.Exists(Path.Combine(dir, "Blink", "Blink.cppproj")));
                Assert.True(File.Exists(Path.Combine(dir, "Lib.cproj")));

                // A project file already upgraded is kept as it is.
                Assert.False(upgrader.CloneOldProjectFile("C", Path.Combine(dir, "Lib.avrgccproj")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
