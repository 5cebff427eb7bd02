/*
 * Turns single lines of compiler or linker output into BuildOutputLogMessage records by testing
 * them against a fixed, ordered list of regular expressions. Each list entry pairs a regex with a
 * creator function that reads the named groups filepath, line, column, messagetype and message
 * from the match. Both entries share one creator, which sorts each line into exactly one of
 * warning, information or error. IsLineRecognized and ParseLine walk the same list, so a line is
 * parsed exactly when it is recognized.
 */
namespace ObvaFen.Library.Build
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using ObvaFen.Extensibility.Toolchain;

	public class BuildLogOutputParserBase : IBuildOutputLogParser
	{
		public virtual bool IsLineRecognized(string text)
		{
			// True as soon as one pattern matches; the patterns are static and shared by every
			// instance.
			return Patterns.Any(pattern => pattern.Regex.IsMatch(text));
		}

		/// <summary>
		/// Order decides the result: the compiler pattern is tried before the linker pattern, and
		/// the first successful match builds the message. A line neither pattern matches gives
		/// null.
		/// </summary>
		public virtual BuildOutputLogMessage ParseLine(string text)
		{
			return Patterns.Select(pattern => new { pattern, match = pattern.Regex.Match(text) }).Where(e => e.match.Success).Select(e => e.pattern.MessageCreator(e.match)).FirstOrDefault();
		}

		private static BuildOutputLogMessage CreateBuildMessageInfo(Match buildMatch)
		{
			var fileName = Path.GetFileName(buildMatch.Groups["filepath"].Value);

			return new BuildOutputLogMessage {
				LogMessageText = fileName + Environment.NewLine
			};
		}

		private static BuildOutputLogMessage CreateErrorOrWarningMessageInfo(Match errorMatch)
		{
			Func<string, string> getGroupValue = (name) => errorMatch.Groups[name].Value ?? string.Empty;
			var messageType = getGroupValue("messagetype");
			// The prefix test also accepts a type that carries a code after the word, e.g.
			// "warning X12".
			bool isWarning = messageType == "warning" || messageType.StartsWith("warning ", StringComparison.Ordinal);
			bool isInformation = messageType == "info" || messageType == "message" ||
				messageType == "note";

			var buildItem = new BuildOutputLogMessage() {
				LineNumber = GetIntValueOrDefault(errorMatch, "line"),
				ColumnNumber = GetIntValueOrDefault(errorMatch, "column"),
				FilePath = getGroupValue("filepath"),
				LogMessageText = getGroupValue("message"),
				IsWarning = isWarning,
				IsInformation = isInformation
			};

			// Any message type other than warning (optionally followed by a code) or info, message or note is treated as an error,
			// including an empty type.
			buildItem.IsError = !buildItem.IsWarning && !buildItem.IsInformation;
			return buildItem;
		}

		private static int GetIntValueOrDefault(Match match, string groupName)
		{
			var valueString = match.Groups[groupName].Value;
			if (!string.IsNullOrEmpty(valueString))
			{
				return int.Parse(valueString, CultureInfo.InvariantCulture);
			}

			return 1;
		}

		private static readonly Regex CompilerErrorRegex = new Regex(@"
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
		/// Three shapes: "path:line[:column]: message" with no type, which therefore becomes an
		/// error; "path(.section+0xOFFSET): [warning: ]message"; and lines starting with ld or a
		/// path ending in ld, optionally .exe, followed by ": ". The last shape captures no path or
		/// line, so FilePath is empty and LineNumber is 1.
		/// </summary>
		private static readonly Regex LinkerErrorRegex = new Regex(@"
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

		private static readonly List<Pattern> Patterns = new List<Pattern>()
		{
			new Pattern(CompilerErrorRegex, CreateErrorOrWarningMessageInfo),
			new Pattern(LinkerErrorRegex, CreateErrorOrWarningMessageInfo),
		};

		/// <summary>
		/// Binds a regex to the function that builds a message from its match.
		/// </summary>
		private class Pattern
		{
			public Pattern(Regex regex, Func<Match, BuildOutputLogMessage> messageCreator)
			{
				this.Regex = regex;
				this.MessageCreator = messageCreator;
			}

			public Regex Regex { get; private set; }

			public Func<Match, BuildOutputLogMessage> MessageCreator { get; private set; }
		}
	}
}
