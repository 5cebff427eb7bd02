/*
 * Tests that the build log parser turns compiler and linker output lines into messages that carry
 * file, position, severity and text, and that it gives null for lines it does not recognize.
 */
using ObvaFen.Library.Build;
using Xunit;

namespace Tests.ToolchainLibrary
{
    public class BuildLogParserTests
    {
        [Fact]
        public void CompilerAndLinkerLinesBecomeMessages()
        {
            // The toolchains' build information hands out this parser for their build output.
            var parser = new BuildLogOutputParserBase();

            // This is the "file:line:column: severity: text" form. The text after the severity
            // word becomes the message.
            var warning = parser.ParseLine("../src/main.c:12:5: warning: unused variable 'x'");
            Assert.Equal("../src/main.c", warning.FilePath);
            Assert.Equal(12, warning.LineNumber);
            Assert.Equal(5, warning.ColumnNumber);
            Assert.Equal("unused variable 'x'", warning.LogMessageText);
            Assert.True(warning.IsWarning);
            Assert.False(warning.IsError);

            // This form has the line in parentheses and no column, so the column is given as 1.
            var note = parser.ParseLine("main.c(7): note: declared here");
            Assert.True(note.IsInformation);
            Assert.Equal(7, note.LineNumber);
            Assert.Equal(1, note.ColumnNumber);

            // For a linker reference error, the file is the part before the colon, and the
            // parenthesized section offset is not included in the message.
            var undefined = parser.ParseLine("main.o:(.text.main+0x8): undefined reference to `foo'");
            Assert.True(undefined.IsError);
            Assert.Equal("main.o", undefined.FilePath);
            Assert.Equal("undefined reference to `foo'", undefined.LogMessageText);

            // A line from ld itself, without a source file, is still an error, and its text
            // follows the tool path.
            var ld = parser.ParseLine("/usr/lib/avr/bin/ld: cannot find -lfoo");
            Assert.True(ld.IsError);
            Assert.Equal("cannot find -lfoo", ld.LogMessageText);

            // IsLineRecognized and ParseLine agree: a line that is not recognized gives null, not
            // an empty message.
            Assert.False(parser.IsLineRecognized("Build succeeded."));
            Assert.Null(parser.ParseLine("Build succeeded."));
        }

        [Fact]
        public void AWarningWithACodeIsAWarning()
        {
            var parser = new BuildLogOutputParserBase();

            // A warning word followed by a code still counts as a warning, not an error.
            var warning = parser.ParseLine("main.c(12): warning C4013: 'foo' undefined");
            Assert.Equal(12, warning.LineNumber);
            Assert.True(warning.IsWarning);
            Assert.False(warning.IsError);
        }
    }
}
