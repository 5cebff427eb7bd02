/*
 * Tests the toolchain model types. It checks the linker information built through the factory's
 * helpers from a derived class, the equality of ToolchainInfo values by id, and the command text
 * of a build activity and the platform list.
 */
using System;
using ObvaFen.Extensibility.Toolchain;
using Xunit;

namespace Tests.Toolchain
{
    public class ToolchainModelTests
    {
        // Toolchain providers derive from the factory, as the parts' toolchains do.
        class Factory : ToolchainComponentFactory
        {
            /// <summary>
            /// A null flag selects the overload without an output flag, so the default flag can be
            /// checked. Any other flag is passed as the last argument.
            /// </summary>
            public static LinkerToolInformation Linker(string flag)
            {
                return flag == null
                    ? CreateLinkerInformation("/opt/avr8/bin/avr-gcc.exe", new[] { ".o" }, ".elf", "AVR/GNU Linker", "-Wl,")
                    : CreateLinkerInformation("/opt/avr8/bin/avr-gcc.exe", new[] { ".o" }, ".elf", "AVR/GNU Linker", "-Wl,", flag);
            }
        }

        [Fact]
        public void FactoryNamesToolAfterItsFileAndKeepsPrefixAndOutputFlag()
        {
            var linker = Factory.Linker(null);
            // The name is the file name without its folder and extension:
            // "/opt/avr8/bin/avr-gcc.exe" gives "avr-gcc".
            Assert.Equal("avr-gcc", linker.Name);
            Assert.Equal("-Wl,", linker.OutputFilePrefix);
            // With no flag argument, the output flag defaults to "-o".
            Assert.Equal("-o", linker.OutputFileCommandLineFlag);
            Assert.Equal("--output=", Factory.Linker("--output=").OutputFileCommandLineFlag);
        }

        [Fact]
        public void ToolchainsAreTheSameWhenTheirNamesAre()
        {
            var a = new ToolchainInfo("com.teltarex.avrgcc.C", new Version(3, 4), Platforms.AVR8, Language.C, "AVR/GNU C Compiler", "C");
            var b = new ToolchainInfo("com.teltarex.avrgcc.C", new Version(3, 5), Platforms.AVR32, Language.C, "Other", "C");
            var c = new ToolchainInfo("com.teltarex.avrgcc.Cpp", new Version(3, 4), Platforms.AVR8, Language.C, "AVR/GNU C Compiler", "C");
            // Equality and the hash code follow only the id string: a and b differ in version,
            // platform and display name and are still equal, while c differs only in id.
            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a != c);
            // Comparing with null gives false and does not throw.
            Assert.False(a == null);
        }

        [Fact]
        public void BuildActivityJoinsToolAndCommandLine()
        {
            var activity = new BuildActivity("avr-objcopy", "-O ihex a.elf a.hex", BuildOrder.PostLink);
            // The tool name and the command line are joined by one space.
            Assert.Equal("avr-objcopy -O ihex a.elf a.hex", activity.GetActivityAsExecutableCommand());
            // The platform list comes in this fixed order.
            Assert.Equal(new[] { "AVR8", "AVR32", "ARM" }, PlatformsList.GetPlatforms());
        }
    }
}
