/*
 * Unit checks for project upgrading that need no project load. MemorySettingsUpgrader first parses
 * the old MemorySettings XML into segments and stack values, then writes them as language-prefixed
 * linker option lists. AvrProjectVersion parsing and ordering are checked around the latest
 * version, 7.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader;
using Xunit;

namespace Tests.ProjectSystem
{
    public class ProjectUpgradeTests
    {
        [Fact]
        public void LegacyMemorySettingsBecomeLinkerOptions()
        {
            // There are three segments: Flash with a name and address, SRAM whose name is one
            // space, and EEPROM with no address. An enabled initial stack pointer follows them.
            const string xml =
                "<MemorySettings>" +
                "<MemorySegment><Type>Flash</Type><Name>.boot</Name><Address>0x1000</Address></MemorySegment>" +
                "<MemorySegment><Type>SRAM</Type><Name> </Name><Address>0x100</Address></MemorySegment>" +
                "<MemorySegment><Type>EEPROM</Type><Name>.ee</Name></MemorySegment>" +
                "<InitialStackPointer IsEnabled=\"1\"><Address>0x8ff</Address></InitialStackPointer>" +
                "</MemorySettings>";
            var upgrader = new MemorySettingsUpgrader();

            bool stackEnabled;
            string stack;
            // Parsing returns the segments and reports the stack pointer through the two out
            // values.
            var segments = upgrader.ConvertToMemorySettings(xml, out stackEnabled, out stack);
            // The EEPROM segment has no address and is dropped, leaving the other two in document
            // order.
            Assert.Equal(new[] { "Flash", "SRAM" }, segments.Select(s => s.MemoryType));
            // The one-space name is trimmed to an empty string.
            Assert.Equal("", segments[1].Name);
            Assert.True(stackEnabled);
            Assert.Equal("0x8ff", stack);

            var linker = new LinkerOptions();
            // Language.CPP makes every key start with avrgcccpp, and the memory types are renamed
            // to Flash, Sram and Eeprom.
            upgrader.AddAvrStudio5MemorySettings(segments, stackEnabled, stack, linker, Language.CPP);
            Assert.Equal(new[] { ".boot=0x1000" }, linker.OtherProperties["avrgcccpp.linker.memorysettings.Flash"]);
            // An empty name still produces a "name=address" entry, so the value is "=0x100".
            Assert.Equal(new[] { "=0x100" }, linker.OtherProperties["avrgcccpp.linker.memorysettings.Sram"]);
            // The Eeprom key is created even when no segment feeds it.
            Assert.Empty(linker.OtherProperties["avrgcccpp.linker.memorysettings.Eeprom"]);
            Assert.Equal(new[] { "0x8ff" }, linker.OtherProperties["avrgcccpp.linker.memorysettings.InitialStack"]);

            // An enabled stack pointer with an empty address throws InvalidOperationException.
            // This call uses the overload that takes no language.
            Assert.Throws<InvalidOperationException>(() => upgrader.AddAvrStudio5MemorySettings(segments, true, "", new LinkerOptions()));
        }

        [Fact]
        public void AFileNewerThanTheProgramOrWithoutAKnownVersion()
        {
            var latest = AvrProjectVersion.LatestProjectVersion;
            Assert.Equal("7.0", latest.ToString());
            Assert.True(new AvrProjectVersion("7.1") > latest);
            Assert.True(new AvrProjectVersion("6.2") < latest);
            Assert.True(new AvrProjectVersion("7.0") == latest);

            // No version, or text that is none, is older than the first release.
            Assert.True(new AvrProjectVersion("") < new AvrProjectVersion("1.0"));
            // Text that is not a version sorts below 1.0, the same as an empty version.
            Assert.True(new AvrProjectVersion("beta") < new AvrProjectVersion("1.0"));
        }
    }
}
