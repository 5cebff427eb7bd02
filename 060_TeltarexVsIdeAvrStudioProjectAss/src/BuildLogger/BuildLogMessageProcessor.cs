/*
 * Turns MSBuild output lines into error, warning or information events using the parser supplied
 * by the project's toolchain, and decides which events to drop. IsHighImportanceMessage and
 * ProcessBuildMessage both get the parser through the toolchain's build information provider and
 * give up when the toolchain, the provider or the parser is null. For classified lines,
 * ProcessBuildMessage makes the file path relative to the output folder and applies the caller's
 * formatter, then builds a matching event through GetBuildEventArgs. Of the filter methods, only
 * the error filter ever returns true.
 */
using System;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Build;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.Build.Framework;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler.BuildLogger
{
    public static class BuildLogMessageProcessor
    {
        static readonly string ErrorIndicator = "error:";
        static readonly string WarningIndicator = "warning:";
        static readonly string UndefinedReferenceIndicator = "undefined reference";

        /// <summary>
        /// Determines whether the specified build message line has content that deserves high importance.
        /// </summary>
        public static bool IsHighImportanceMessage(string text,IToolchain toolchain)
        {
            IBuildOutputLogParser logParser = null;
            // With no toolchain, provider or parser, every line counts as normal importance;
            // otherwise the parser's recognition alone decides.
            if (toolchain == null)
            {
                return false;
            }

            IBuildInformation buildInformation = toolchain.GetBuildInformationProvider();
            logParser = buildInformation?.GetBuildLogOutputParser();
            return logParser != null && logParser.IsLineRecognized(text);
        }

        /// <summary>
        /// Processes the build message.
        /// </summary>
        /// <param name="toolchain">Toolchain used for the project</param>
        /// <param name="projectOutputFolder">Project output folder</param>
        /// <param name="buildEventArgsInput">BuildeEventArgs from msbuild.exe</param>
        /// <param name="formatter">A custom formatter to give us more control in parsing error/warning</param>
        /// <param name="formattedMessage">The message after processing</param>
        /// <param name="isErrorOrWarning">error or warning will be displayed in the error list window</param>
        /// <returns></returns>
        public static BuildEventArgs ProcessBuildMessage(IToolchain toolchain, string projectOutputFolder, BuildEventArgs buildEventArgsInput,
                                                         Func<BuildOutputLogMessage, string> formatter, out string formattedMessage, out bool isErrorOrWarning)
        {
            formattedMessage = string.Empty;
            BuildEventArgs buildEventArgs = null;
            isErrorOrWarning = false;
            IBuildOutputLogParser logParser = null;
            BuildOutputLogMessage message = null;
            // A null toolchain returns null while the out values keep their defaults: an empty
            // formatted message and false.
            if (toolchain == null)
            {
                return buildEventArgs;
            }

            IBuildInformation buildInformation = toolchain.GetBuildInformationProvider();
            logParser = buildInformation?.GetBuildLogOutputParser();
            if (logParser != null)
            {
                message = logParser.ParseLine(buildEventArgsInput.Message);
            }

            // Also reached when there is no parser, because message is then still null; the out
            // values keep their defaults.
            if (message == null)
            {
                return null;
            }

            // Information lines count here too, so they also get the relative path and the
            // caller's formatter.
            isErrorOrWarning = message.IsError || message.IsWarning || message.IsInformation;

            if (isErrorOrWarning)
            {
                // The path is rewritten before formatting so that the formatted text and the event
                // both carry the relative path; unclassified lines keep the parsed path.
                message.FilePath = DirectoryHelper.GetFilePathRelativeTo(projectOutputFolder, message.FilePath);
                formattedMessage = formatter(message);
            }
            else
            {
                formattedMessage = message.LogMessageText;
            }

            // The event always carries the parser's raw text, not the formatter's output.
            buildEventArgs = GetBuildEventArgs(message.LogMessageText, message.FilePath, message.LineNumber,
                                               message.ColumnNumber,
                                               message.IsWarning, message.IsInformation);
            return buildEventArgs;
        }

        /// <summary>
        /// Determines whether the pending error event should be filtered.
        /// </summary>
        public static bool ShouldFilterErrorEvent(BuildErrorEventArgs errorEventArgs)
        {
            // Only an error whose Code contains MSB6006 and whose File contains .targets is
            // dropped; a null event is kept.
            bool ret = false;
            // Drops MSB6006 errors raised from .targets files; events without a Code or File are
            // not filtered.
            if (errorEventArgs != null && errorEventArgs.Code != null && errorEventArgs.Code.IndexOf("MSB6006") != -1
                && errorEventArgs.File != null && errorEventArgs.File.IndexOf(".targets") != -1)
            {
                ret = true;
            }
            return ret;
        }

        public static bool ShouldFilterWarningEvent(BuildWarningEventArgs warningEvent)
        {
            // Warnings are never filtered.
            bool ret = false;
            return ret;
        }

        public static bool ShouldFilterInformationEvent(BuildMessageEventArgs warningEvent)
        {
            // Information messages are never filtered.
            bool ret = false;
            return ret;
        }

        /// <summary>
        /// Gets the instance of BuildEventArgs from given template.
        /// </summary>
        private static BuildEventArgs GetBuildEventArgs(string outputMessage, string filePath, int lineNumber, int columnNumber, bool isWarning, bool isInformation)
        {
            BuildEventArgs buildEvent;
            // Information is checked first, so a message flagged as both information and warning
            // becomes information. A message with neither flag becomes an error event, including a
            // recognized line the parser did not classify.
            if (isInformation)
            {
                // All three event kinds take the same argument order: empty subcategory and code,
                // then file, line and column, end line and column 0, the text, a fixed help
                // keyword and an empty sender.
                buildEvent = new BuildInformationEventArgs(string.Empty, string.Empty, filePath, lineNumber, columnNumber,
                                                           0, 0, outputMessage, "helpkeyword", string.Empty);
            }
            else if (!isWarning)
            {
                buildEvent = new BuildErrorEventArgs(string.Empty, string.Empty, filePath, lineNumber, columnNumber,
                                                     0, 0, outputMessage, "helpkeyword", String.Empty);
            }
            else
            {
                buildEvent = new BuildWarningEventArgs(string.Empty, string.Empty, filePath, lineNumber, columnNumber,
                                                       0, 0, outputMessage, "helpkeyword", String.Empty);
            }
            return buildEvent;
        }
    }
}
