/*
 * Feeds single make output lines through the GCC and assembler build-log processors. The check is
 * whether each line becomes an error-list error, a warning, or stays as plain output. The parsers
 * come from toolchains loaded by a GccHost, and each line is wrapped as a normal-importance
 * message from "make". A separate check asks whether the assembler processor filters out a task
 * error that has no code or file.
 */
using System.IO;
using Microsoft.Build.Framework;
using ObvaFen.Extensibility.Toolchain;
using Tests.GccToolchains;
using Xunit;
using GccLog = Teltarex.VsIde.AvrStudio.Project.Gcc.BuildLogger.BuildLogMessageProcessor;
using AsmLog = Teltarex.VsIde.AvrStudio.Project.Assembler.BuildLogger.BuildLogMessageProcessor;

namespace Tests.ProjectTypes
{
    [Collection("ATServiceProvider")]
    public class BuildLogTests
    {
        /// <summary>
        /// Each output line becomes a normal-importance message with "make" as its sender, which is
        /// how the processors receive make's output.
        /// </summary>
        private static BuildEventArgs Line(string text)
        {
            return new BuildMessageEventArgs(text, null, "make", MessageImportance.Normal);
        }

        [Fact]
        public void GccAndAssemblerErrorsAndWarningsGoToTheErrorList()
        {
            using (var host = new GccHost())
            {
                // Paths in the output are resolved against this Debug folder.
                string output = Path.Combine(Path.GetTempPath(), "proj", "Debug");
                // The parser comes from the C toolchain's build information provider.
                var gcc = host.Toolchain<ICCompilerToolchain>("com.Teltarex.AVRGCC8.C").GetBuildInformationProvider().GetBuildLogOutputParser();
                string text;
                bool listed;

                var error = GccLog.ProcessBuildMessage(gcc, output, Line(Path.Combine(output, "..", "main.c") + ":7:3: error: 'x' undeclared (first use in this function)"),
                    m => m.FilePath + "(" + m.LineNumber + "): " + m.LogMessageText, out text, out listed);
                var errorArgs = Assert.IsType<BuildErrorEventArgs>(error);
                Assert.True(listed);
                Assert.Equal(7, errorArgs.LineNumber);
                Assert.Equal(3, errorArgs.ColumnNumber);
                Assert.Equal("'x' undeclared (first use in this function)", errorArgs.Message);

                // A relative path with "warning:" produces a warning event that is also listed.
                Assert.IsType<BuildWarningEventArgs>(GccLog.ProcessBuildMessage(gcc, output, Line("../util.c:12:5: warning: unused variable 'y'"), m => m.LogMessageText, out text, out listed));
                Assert.True(listed);
                // A line that is no diagnostic goes to the output only.
                Assert.Null(GccLog.ProcessBuildMessage(gcc, output, Line("Building file: ../main.c"), m => m.LogMessageText, out text, out listed));

                // The assembler toolchain uses "file(line): error:" lines instead of GCC's
                // colon-separated form.
                var assembler = host.Toolchain<IAssemblerToolchain>("com.Teltarex.AVRAssembler");
                Assert.IsType<BuildErrorEventArgs>(AsmLog.ProcessBuildMessage(assembler, output, Line("main.asm(14): error: Undefined symbol: loop2"), m => m.LogMessageText, out text, out listed));
                Assert.True(listed);
                Assert.IsType<BuildWarningEventArgs>(AsmLog.ProcessBuildMessage(assembler, output, Line("main.asm(20): warning: Register r16 already defined by the .DEF directive"), m => m.LogMessageText, out text, out listed));
                // A task's error without a code or file stays in the list.
                Assert.False(AsmLog.ShouldFilterErrorEvent(new BuildErrorEventArgs(null, null, null, 0, 0, 0, 0, "The command exited with code 2.", null, "Exec")));
            }
        }
    }
}
