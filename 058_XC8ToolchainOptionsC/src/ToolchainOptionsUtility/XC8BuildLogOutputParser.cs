/*
 * Turns single lines of XC8 build output into BuildOutputLogMessage records. Two regular
 * expressions, one for compiler diagnostics and one for linker diagnostics, are each paired with
 * the same message builder in a priority list. IsLineRecognized reports whether any pattern
 * matches a line. ParseLine runs the builder of the first matching pattern, or returns null when
 * none matches. The builder reads the named groups filepath, line, column, messagetype and
 * message, and classes the line as a warning, information or error.
 */
using ObvaFen.Extensibility.Toolchain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace XC8ToolchainOptions.C.ToolchainOptionsUtility
{
    public class XC8BuildLogOutputParser : IBuildOutputLogParser
    {
        private readonly Regex CompilerErrorRegex = new Regex(
            @"
            ^(\s)*(?<filepath>(\w:)?[^:]*):(?<line>\d+):((?<column>\d+):)?\s                 # Path:line:
            (
                ( 
                    (?<messagetype>[\w\s]+):\s                  # error: or warning:
                    (?<message>.*)$                         # everything upto end of line
                )
            )
            |
            ^(\s)*(?<filepath>(\w:)?[^\(]*)\((?<line>(\d+))\):\s            (
                ( 
                    (?<messagetype>[\w\s]+):\s                  # error: or warning:
                    (?<message>.*)$                         # everything upto end of line
                )
            )",
            RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Covers path:line: lines such as "main.c:11: undefined reference to foo", and
        /// section-offset lines such as "main.o:(.text.main+0x8): undefined reference", neither of
        /// which has a message type. It also covers lines from the ld tool itself, such as "ld.exe:
        /// cannot find -lm". Only "warning:" is captured as a message type, so every other line
        /// this pattern matches is later classed as an error.
        /// </summary>
        private readonly Regex LinkerErrorRegex = new Regex(
            @"
            (
                ^(\s)*(?<filepath>(\w:)?[^:]*)                       # Path, either absolute(\w+:) or relative
                (
                     (                                          #:11: undefined reference to 
                         :
                         (?<line>\d+)
                         :
                         ((?<column>\d+):)?
                         \s
                         (?<message>.*)
                     )
                     |
                     (                                          # (.text.main+0x8)
                        :?
                        \(                                          
                            (\.\w+)+
                            \+0x[0-9a-fA-F]+
                        \)                       
                        :\s
                        (
                         (?<messagetype>warning)
                         :\s
                        )?
                        (?<message>.*)
                     ) 
               )
           )
           |
           (
              ^(ld | ((.*)(/|\\)ld))
              (\.exe)?
              :
              \s
              (
               (?<messagetype>warning)
               :\s
              )?
              (?<message>.*)
          )
          $",
            RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// List order is match priority: ParseLine returns the result of the first pattern that
        /// matches, so the compiler pattern wins when both match.
        /// </summary>
        private List<Pattern> Patterns;

        public XC8BuildLogOutputParser()
        {
            Patterns = new List<Pattern>
            {
                new Pattern(CompilerErrorRegex, CreateErrorOrWarningMessageInfo),
                new Pattern(LinkerErrorRegex, CreateErrorOrWarningMessageInfo),
            };
        }

        public virtual bool IsLineRecognized(string text)
        {
            return Patterns.Any(pattern => pattern.Regex.IsMatch(text));
        }

        public virtual BuildOutputLogMessage ParseLine(string text)
        {
            // Select runs lazily, so FirstOrDefault stops at the first successful match. When no
            // pattern matches, the result is null.
            return Patterns
                .Select(pattern => new { pattern, match = pattern.Regex.Match(text) })
                .Where(x => x.match.Success)
                .Select(x => x.pattern.MessageCreator(x.match))
                .FirstOrDefault();
        }

        private BuildOutputLogMessage CreateBuildMessageInfo(Match buildMatch)
        {
            var relativePath = Path.GetFileName(buildMatch.Groups["filepath"].Value);
            return new BuildOutputLogMessage
            {
                LogMessageText = relativePath + Environment.NewLine,
            };
        }

        /// <summary>
        /// The messagetype is compared case-insensitively. "warning" sets IsWarning, and "info",
        /// "message" or "note" set IsInformation. Anything else, including an empty group as in
        /// most linker lines, makes the message an error.
        /// </summary>
        private BuildOutputLogMessage CreateErrorOrWarningMessageInfo(Match errorMatch)
        {
            Func<string, string> getGroupValue = name => errorMatch.Groups[name].Value ?? string.Empty;
            var messageType = getGroupValue("messagetype");
            var isWarning = messageType.Equals("warning", StringComparison.InvariantCultureIgnoreCase);
            var isInfo = messageType.Equals("info", StringComparison.InvariantCultureIgnoreCase) ||
                         messageType.Equals("message", StringComparison.InvariantCultureIgnoreCase) ||
                         messageType.Equals("note", StringComparison.InvariantCultureIgnoreCase);

            var outputLogMessage = new BuildOutputLogMessage
            {
                LineNumber = GetIntValueOrDefault(errorMatch, "line"),
                ColumnNumber = GetIntValueOrDefault(errorMatch, "column"),
                FilePath = getGroupValue("filepath"),
                LogMessageText = getGroupValue("message"),
                IsWarning = isWarning,
                IsInformation = isInfo
            };

            outputLogMessage.IsError = !outputLogMessage.IsWarning && !outputLogMessage.IsInformation;

            return outputLogMessage;
        }

        /// <summary>
        /// A group that did not take part in the match gives an empty value, so the missing line or
        /// column becomes 1. For example, "main.c(12): error: x" yields column 1. int.Parse throws
        /// an OverflowException for a digit run beyond the int range.
        /// </summary>
        private int GetIntValueOrDefault(Match match, string groupName)
        {
            var value = match.Groups[groupName].Value;
            if (!string.IsNullOrEmpty(value))
            {
                return int.Parse(value, CultureInfo.InvariantCulture);
            }
            return 1;
        }

        /// <summary>
        /// Pairs a regex with the function that turns its Match into a log message. Both are set
        /// once, in the constructor.
        /// </summary>
        private class Pattern
        {
            public Regex Regex { get; private set; }
            public Func<Match, BuildOutputLogMessage> MessageCreator { get; private set; }

            public Pattern(Regex regex, Func<Match, BuildOutputLogMessage> messageCreator)
            {
                Regex = regex;
                MessageCreator = messageCreator;
            }
        }
    }
}
