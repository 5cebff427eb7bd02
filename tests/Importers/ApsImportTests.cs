/*
 * Tests the AVR Studio 4 .aps importer. Each test writes an .aps XML to a fresh temporary folder
 * and lets Avr4ProjectFileHandler detect its project type. It then builds a GCC or assembler
 * project from the handler and checks what that project reads. Load asserts the detected type
 * before the factory runs and deletes the folder afterwards, so anything that needs the files on
 * disk must happen inside the factory callback. Variants of the GCC project come from string
 * Replace on the constant, so each replaced fragment must match the constant exactly or the test
 * silently runs on the unchanged XML.
 */
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using Xunit;

namespace Tests.Importers
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel. Tests here install GccHost and
    /// replace global services, so they share the collection with other tests that do the same.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class ApsImportTests
    {
        /// <summary>
        /// A GCC project with two configurations. LASTCONFIG makes release the active one, and
        /// release uses an external makefile. FILES holds two sources, one header and one other
        /// file, and the tests expect only the first three in the file list. The tests below
        /// replace its OPTIONSFORALL and LINKEROPTIONS fragments and the empty release
        /// LINKEROPTIONS.
        /// </summary>
        private const string GccAps =
@"<AVRStudio>
  <MANAGEMENT><ProjectName>blink</ProjectName><ProjectType>0</ProjectType><ProjectTypeName>AVR GCC</ProjectTypeName></MANAGEMENT>
  <CODE_CREATION><ObjectFile>default\blink.elf</ObjectFile><EntryFile></EntryFile><SaveFolder>C:\blink\</SaveFolder></CODE_CREATION>
  <DEBUG_TARGET><CURRENT_TARGET>AVR Simulator</CURRENT_TARGET><CURRENT_PART>ATmega328P.xml</CURRENT_PART><WATCHNAMES><Pane0/></WATCHNAMES></DEBUG_TARGET>
  <AVRGCCPLUGIN>
    <FILES><SOURCEFILE>main.c</SOURCEFILE><SOURCEFILE>led.c</SOURCEFILE><HEADERFILE>led.h</HEADERFILE><OTHERFILE>default\blink.lss</OTHERFILE></FILES>
    <CONFIGS>
      <CONFIG><NAME>default</NAME><USESEXTERNALMAKEFILE>NO</USESEXTERNALMAKEFILE><EXTERNALMAKEFILE>default\Makefile</EXTERNALMAKEFILE><PART>atmega328p</PART><HEX>1</HEX><LIST>1</LIST><MAP>1</MAP><OUTPUTFILENAME>blink</OUTPUTFILENAME><OUTPUTDIR>default\</OUTPUTDIR><ISDIRTY>1</ISDIRTY><OPTIONS/><INCDIRS><INCLUDE>inc\</INCLUDE></INCDIRS><LIBDIRS><LIBDIR>lib\</LIBDIR></LIBDIRS><LIBS><LIB>libm.a</LIB></LIBS><LINKOBJECTS/><OPTIONSFORALL>-Wall -gdwarf-2 -Os</OPTIONSFORALL><LINKEROPTIONS>-Wl,--defsym=__stack=0x800</LINKEROPTIONS><SEGMENTS/></CONFIG>
      <CONFIG><NAME>release</NAME><USESEXTERNALMAKEFILE>YES</USESEXTERNALMAKEFILE><EXTERNALMAKEFILE>release\Makefile</EXTERNALMAKEFILE><PART>atmega328p</PART><OUTPUTFILENAME>blink.elf</OUTPUTFILENAME><OUTPUTDIR>release\</OUTPUTDIR><OPTIONSFORALL>-O2</OPTIONSFORALL><LINKEROPTIONS></LINKEROPTIONS></CONFIG>
    </CONFIGS>
    <LASTCONFIG>release</LASTCONFIG><USES_WINAVR>1</USES_WINAVR><GCC_LOC></GCC_LOC><MAKE_LOC></MAKE_LOC>
  </AVRGCCPLUGIN>
</AVRStudio>";

        /// <summary>
        /// An assembler project with no CONFIGS element, an entry file, and a SourceFiles list with
        /// a trailing comma. Its device comes only from CURRENT_PART.
        /// </summary>
        private const string AssemblerAps =
@"<AVRStudio>
  <MANAGEMENT><ProjectName>beep</ProjectName><ProjectType>0</ProjectType><ProjectTypeName>Teltarex AVR Assembler</ProjectTypeName></MANAGEMENT>
  <CODE_CREATION><ObjectFile>beep.obj</ObjectFile><EntryFile>beep.asm</EntryFile><SaveFolder>C:\beep\</SaveFolder></CODE_CREATION>
  <DEBUG_TARGET><CURRENT_TARGET>AVR Simulator</CURRENT_TARGET><CURRENT_PART>ATtiny85.xml</CURRENT_PART><WATCHNAMES><Pane0/></WATCHNAMES></DEBUG_TARGET>
  <AvrAssembler><Folder>C:\beep\</Folder><RelPath>beep.asm</RelPath><EntryFile>beep.asm</EntryFile><IncludePath>C:\inc</IncludePath><FileType>I</FileType><ObjectName>beep</ObjectName><Wrap>0</Wrap><ErrorAsWarning>0</ErrorAsWarning><MapFile>1</MapFile><ListFile>1</ListFile><PreCompile></PreCompile><PostCompile></PostCompile><SourceFiles>tones.inc,</SourceFiles></AvrAssembler>
</AVRStudio>";

        /// <summary>
        /// Writes the XML as project.aps, asserts the type GetProjectFileHandler reports, and
        /// returns whatever the factory makes from the handler and the temporary folder.
        /// </summary>
        private static T Load<T>(string xml, Avr4ProjectType expected, System.Func<Avr4ProjectFileHandler, string, T> create)
        {
            // A random folder name under the temp path keeps runs apart from one another.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                var aps = Path.Combine(dir, "project.aps");
                File.WriteAllText(aps, xml);
                Avr4ProjectType type;
                var handler = Avr4ProjectFileHandler.GetProjectFileHandler(aps, out type);
                Assert.Equal(expected, type);
                // The factory runs before the finally block, so it can still read files written
                // next to the .aps.
                return create(handler, dir);
            }
            finally
            {
                // Recursive delete, since tests create subfolders such as release.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Gcc_aps_gives_its_configurations_device_files_and_active_output()
        {
            // Imports into a separate "new" folder, unlike the in-place test below.
            var project = Load(GccAps, Avr4ProjectType.AVR_GCC8, (h, dir) => new AvrStudio4GccProject(h, Path.Combine(dir, "new"), dir));

            Assert.Equal("blink", project.Management.ProjectName);
            // CURRENT_PART "ATmega328P.xml" is read without its .xml ending.
            Assert.Equal("ATmega328P", project.DebugTarget.CurrentPart);
            Assert.Equal(new[] { "default", "release" }, project.GetConfigNames());
            // The active configuration comes from LASTCONFIG, not from the first CONFIG.
            Assert.Equal("release", project.GetActiveConfigName());
            Assert.Equal("atmega328p", project.DeviceName);
            // "blink.elf" is the release configuration's OUTPUTFILENAME, which shows the output
            // follows the active configuration; default's would be "blink".
            Assert.Equal("blink.elf", project.OutputFileName);
            // The header comes first, then the sources in their .aps order. The OTHERFILE listing
            // file is not in the list.
            Assert.Equal(new[] { "led.h", "main.c", "led.c" }, project.GetFileList());
            Assert.Equal("C", project.Language);
        }

        [Fact]
        public void Gcc_aps_without_watch_panes_or_linker_options_gives_its_configurations()
        {
            // Drops the WATCHNAMES element and release's empty LINKEROPTIONS, so reading must cope
            // with both elements being absent.
            var xml = GccAps.Replace("<WATCHNAMES><Pane0/></WATCHNAMES>", "").Replace("<LINKEROPTIONS></LINKEROPTIONS>", "");
            var project = Load(xml, Avr4ProjectType.AVR_GCC8, (h, dir) => new AvrStudio4GccProject(h, Path.Combine(dir, "new"), dir));

            Assert.Equal("ATmega328P", project.DebugTarget.CurrentPart);
            Assert.Equal(new[] { "default", "release" }, project.GetConfigNames());
        }

        [Fact]
        public void Assembler_aps_gives_its_single_configuration_entry_file_and_object_output()
        {
            var project = Load(AssemblerAps, Avr4ProjectType.AVR_ASSEMBLER, (h, dir) => new AvrStudio4AssemblerProject(h, Path.Combine(dir, "new"), dir));

            // An assembler .aps gets one configuration named default, though it declares none.
            Assert.Equal(new[] { "default" }, project.GetConfigNames());
            // The device keeps CURRENT_PART's case without the .xml ending, while the GCC project
            // takes its lower-case PART.
            Assert.Equal("ATtiny85", project.DeviceName);
            Assert.Equal("beep.obj", project.OutputFileName);
            Assert.Equal("ASSEMBLY", project.Language);
            // The trailing comma of SourceFiles leaves no empty entry, because the list starts
            // with tones.inc and ends with the entry file.
            Assert.Equal("tones.inc", project.GetFileList().First());
            // EndsWith lets a folder stand before the entry file name.
            Assert.EndsWith("beep.asm", project.GetFileList().Last());
        }

        [Fact]
        public void Gcc_aps_imported_in_place_keeps_its_external_makefile_and_includes_from_the_output_folder()
        {
            // GccHost provides the GCC toolchain the converter needs for this scope and is
            // disposed when the scope ends.
            using (new Tests.GccToolchains.GccHost())
            {
                var result = Load(GccAps, Avr4ProjectType.AVR_GCC8, (h, dir) =>
                {
                    // In place, as the selection page gives it by default: the project folder is the .aps folder.
                    string folder = dir + Path.DirectorySeparatorChar;
                    // The same folder, with a trailing separator, is passed as both folder
                    // arguments.
                    var project = new AvrStudio4GccProject(h, folder, folder);
                    // Creates release\Makefile, the EXTERNALMAKEFILE named by the release
                    // configuration.
                    string makefile = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "release")).FullName, "Makefile");
                    File.WriteAllText(makefile, "all:\n");
                    // Converting release's external makefile must leave the file's content
                    // unchanged, as checked below.
                    project.GetExternalMakeFileConverter("release", dir, folder).Convert();
                    // The toolchain options come from the default configuration, whose INCDIRS and
                    // LIBDIRS are inc\ and lib\.
                    var options = project.CreateToolChainConverter("default", dir).Convert().ToolchainOptions;
                    // Everything is read here, because Load deletes the folder once the callback
                    // returns.
                    return new { Makefile = File.ReadAllText(makefile), Includes = options.CCompiler.IncludePaths, Libraries = options.Linker.LibrarySearchPaths };
                });

                Assert.Equal("all:\n", result.Makefile);
                // inc\ is relative to the project folder, so from the default\ output folder it
                // becomes ..\inc.
                Assert.Equal(new[] { Path.Combine("..", "inc") }, result.Includes);
                Assert.Equal(new[] { Path.Combine("..", "lib") }, result.Libraries);
            }
        }

        [Fact]
        public void Gcc_aps_linker_options_keep_the_debug_level_and_linker_flags_of_the_options_for_all()
        {
            // Puts -g3 and a -Wl flag into OPTIONSFORALL and appends a second -Wl flag to
            // default's linker options, after its --defsym flag.
            var xml = GccAps.Replace("<OPTIONSFORALL>-Wall -gdwarf-2 -Os</OPTIONSFORALL>", "<OPTIONSFORALL>-Wall -g3 -Os -Wl,-u,vfprintf</OPTIONSFORALL>")
                .Replace("<LINKEROPTIONS>-Wl,--defsym=__stack=0x800</LINKEROPTIONS>", "<LINKEROPTIONS>-Wl,--defsym=__stack=0x800 -Wl,-u,vfscanf</LINKEROPTIONS>");
            using (new Tests.GccToolchains.GccHost())
            {
                var options = Load(xml, Avr4ProjectType.AVR_GCC8, (h, dir) =>
                {
                    string folder = dir + Path.DirectorySeparatorChar;
                    return new AvrStudio4GccProject(h, folder, folder).CreateToolChainConverter("default", dir).Convert().ToolchainOptions;
                });

                // -g3 from the options for all sets the compiler's debug level.
                Assert.Equal("Maximum (-g3)", options.CCompiler.DebugLevel);
                // The -Wl flag from the options for all comes first, then the one from
                // LINKEROPTIONS. Because the assertion is an exact match, the --defsym flag must
                // not appear in these settings.
                Assert.Equal("-Wl,-u,vfprintf -Wl,-u,vfscanf", options.Linker.MiscellaneousSettings.Trim());
            }
        }

        [Fact]
        public void Aps_of_an_unknown_toolchain_is_given_no_project_type()
        {
            // A project type name the importer does not know yields NONE.
            var xml = GccAps.Replace("<ProjectTypeName>AVR GCC</ProjectTypeName>", "<ProjectTypeName>IAR AVR</ProjectTypeName>");
            // The handler is still made; the factory returns it unchanged.
            Assert.NotNull(Load(xml, Avr4ProjectType.NONE, (h, dir) => h));
        }
    }
}
