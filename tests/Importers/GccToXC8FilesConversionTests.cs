/*
 * Checks that converting a GCC project's items into an XC8 project file replaces the XC8 file's
 * template items with the GCC project's compile items, links, plain files and folders. The test
 * writes both project files into a scratch folder and loads the XC8 file through a minimal project
 * node. It then parses the GCC file and runs the files converter with a logger that feeds a
 * conversion log. Finally it rereads the XC8 file from disk and compares its items in order, the
 * linked file's Link element and one log entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ConvertAVRtoXC8Wizard.Converters;
using ConvertAVRtoXC8Wizard.Logger;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
using Xunit;

namespace Tests.Importers
{
    public class GccToXC8FilesConversionTests
    {
        /// <summary>
        /// Both written project files use the MSBuild namespace, and so do the XName lookups in the
        /// assertions; if they differed, Descendants and Element would find nothing.
        /// </summary>
        private const string Ns = "http://schemas.microsoft.com/developer/msbuild/2003";

        [Fact]
        public void The_xc8_project_takes_the_gcc_projects_files_links_and_folders_in_place_of_the_templates()
        {
            // Each run gets its own folder, so repeated runs never share project files, and the
            // finally block deletes the folder with everything in it.
            string dir = Path.Combine(Path.GetTempPath(), "xc8conv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string gccFile = Path.Combine(dir, "Blink.cproj");
                // The GCC project holds one item of each kind the assertions expect back: a local
                // source, a file outside the project folder shown under lib through its Link
                // element, a plain file and a folder.
                File.WriteAllText(gccFile, "<Project xmlns=\"" + Ns + "\"><PropertyGroup><ProjectVersion>6.2</ProjectVersion>" +
                    "<avrdevice>ATmega328P</avrdevice><OutputType>Executable</OutputType><ToolchainName>com.Teltarex.AVRGCC8.C</ToolchainName></PropertyGroup>" +
                    "<ItemGroup><Compile Include=\"src\\main.c\"><SubType>compile</SubType></Compile>" +
                    "<Compile Include=\"..\\lib\\uart.c\"><SubType>compile</SubType><Link>lib\\uart.c</Link></Compile>" +
                    "<None Include=\"readme.txt\" /><Folder Include=\"src\" /></ItemGroup></Project>");
                string xc8File = Path.Combine(dir, "BlinkXC8.cproj");
                // The XC8 file starts with the template items main.c and template.txt, and the
                // expected item list leaves no room for either after Convert.
                File.WriteAllText(xc8File, "<Project xmlns=\"" + Ns + "\"><PropertyGroup><ProjectVersion>7.0</ProjectVersion>" +
                    "<avrdevice>ATmega328P</avrdevice></PropertyGroup><ItemGroup><Compile Include=\"main.c\" /><None Include=\"template.txt\" /></ItemGroup></Project>");

                var node = new Node(xc8File);
                var log = new ConversionLog();
                // The logger forwards its entries to the registered ConversionLog, whose XmlDom
                // the last assertion searches.
                var logger = new ImportSummaryLogger(LogSeverity.Info);
                logger.RegisterSink(log);

                IGCCProject gcc = new GCCProjectFileParser(gccFile).GCCProject;
                // The second argument describes the target as an XC8 C project for the same device
                // named in both files.
                new FilesConverter(gcc, new Tests.GccToolchains.GccProject("XC8", ObvaFen.Extensibility.Toolchain.Language.C, "ATmega328P"), node, logger).Convert();

                // Elements of every ItemGroup are taken in document order, so the exact expected
                // array also checks that the template items are gone and the GCC order is kept.
                var items = XDocument.Load(xc8File).Descendants(XName.Get("ItemGroup", Ns)).Elements().ToList();
                Assert.Equal(new[] { "Compile:src\\main.c", "Compile:..\\lib\\uart.c", "None:readme.txt", "Folder:src" },
                    items.Select(i => i.Name.LocalName + ":" + (string)i.Attribute("Include")));
                // Index 1 is the uart.c item, and its Link must survive so the outside file still
                // appears under lib.
                Assert.Equal("lib\\uart.c", (string)items[1].Element(XName.Get("Link", Ns)));
                // An entry's text may sit in a Message child or directly in the element, so both
                // are tried.
                Assert.Contains(log.XmlDom.Descendants("LogEntry"), e => ((string)e.Element("Message") ?? e.Value).Contains("Added link to file: lib\\uart.c"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The XC8 project's node: a GCC project's node, with its configurations.</summary>
        internal sealed class Node : AvrProjectNode
        {
            public Node(string file)
            {
                // Loaded as the project system loads it, without the shell's reload steps.
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MSBUILD_EXE_PATH")))
                {
                    // The variable is set only when absent, so a value already given in the test
                    // run's environment wins.
                    Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", typeof(Microsoft.VisualStudio.Project.ProjectNode).Assembly.Location);
                }
                FileName = file;
                // A fresh ProjectCollection keeps this evaluated project out of MSBuild's global
                // collection.
                BuildProject = new Microsoft.Build.Evaluation.ProjectCollection().LoadProject(file);
            }

            public override void AddLanguageProperty()
            {
            }

            /// <summary>
            /// The GCC 8 toolchain name and the AVR GCC config provider match the
            /// com.Teltarex.AVRGCC8.C toolchain of the GCC project.
            /// </summary>
            public override string GetLegacyToolchainName() => "AVRGCC8";

            protected override Microsoft.VisualStudio.Project.ConfigProvider CreateConfigProvider() => new Teltarex.VsIde.AvrStudio.Project.Gcc.AvrGccConfigProvider(this);
        }
    }
}
