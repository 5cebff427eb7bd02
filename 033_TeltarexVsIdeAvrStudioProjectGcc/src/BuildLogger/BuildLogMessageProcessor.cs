/*
 * Turns raw build output lines into MSBuild information, error or warning events using a
 * toolchain's log parser, and decides which events to suppress. IsHighImportanceMessage asks
 * whether the toolchain's parser recognises a line. ProcessBuildMessage parses the line, rewrites
 * any file path relative to the project output folder, produces display text and wraps the parsed
 * data in new event args. The two filter methods let callers drop specific error or warning
 * events.
 */
using System;
using ObvaFen.Library.Build;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.Build.Framework;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.BuildLogger
{
  /// <summary>
  ///   A class that handles the logic of parsing the build log messages to determine if the line
  ///   should be shown before or after processing based on diagnostic verbosity.
  /// </summary>
  public static class BuildLogMessageProcessor
  {
    private const string ErrorIndicator = "error:";
    private const string WarningIndicator = "warning:";
    private const string UndefinedReferenceIndicator = "undefined reference";

    /// <summary>
    /// Returns false when there is no toolchain, no build information provider or no parser;
    /// otherwise the parser alone decides.
    /// </summary>
    public static bool IsHighImportanceMessage(string text, IToolchain toolchain)
    {
      IBuildOutputLogParser buildOutputLogParser = null;

      if (toolchain == null)
      {
        return false;
      }

      var buildInformationProvider = toolchain.GetBuildInformationProvider();

      buildOutputLogParser = buildInformationProvider?.GetBuildLogOutputParser();

            return buildOutputLogParser != null && buildOutputLogParser.IsLineRecognized(text);
    }
    
    /// <summary>
    /// Returns null when no parser is given or the line does not parse; the out values then stay
    /// empty and false.
    /// </summary>
    public static BuildEventArgs ProcessBuildMessage(IBuildOutputLogParser buildOutputLogParser,
                                                     string projectOutputFolder,
                                                     BuildEventArgs buildEventArgsInput,
                                                     Func<BuildOutputLogMessage, string> formatter,
                                                     out string formattedMessage, out bool isErrorOrWarning)
    {
      formattedMessage = string.Empty;
      isErrorOrWarning = false;

      IBuildOutputLogParser buildInformationParser = buildOutputLogParser;
      BuildOutputLogMessage logMessage = null;
      if (buildInformationParser != null)
      {
        logMessage = buildInformationParser.ParseLine(buildEventArgsInput.Message);
      }

      if (logMessage == null)
      {
        return null;
      }

      // Information messages count as well, so the flag is true for any of the three kinds.
      isErrorOrWarning = (logMessage.IsError || logMessage.IsWarning || logMessage.IsInformation);

      if (isErrorOrWarning)
      {
        // Check for the presence of a file path. 
        if (!string.IsNullOrEmpty(logMessage.FilePath))
        {
          // The relative path replaces FilePath on the parsed message, so both the formatter and
          // the returned event see it.
          logMessage.FilePath = DirectoryHelper.GetFilePathRelativeTo(projectOutputFolder, logMessage.FilePath);

          formattedMessage = formatter(logMessage);
        }
        else
        {
          // Without a file path the formatter is skipped and the raw text is used as is.
          formattedMessage = logMessage.LogMessageText;
        }
      }
      else
      {
        formattedMessage = logMessage.LogMessageText;
      }

      // The event carries the unformatted text; formattedMessage goes back only through the out
      // parameter.
      return GetBuildEventArgs(logMessage.LogMessageText, logMessage.FilePath, logMessage.LineNumber,
                               logMessage.ColumnNumber, logMessage.IsWarning, logMessage.IsError);
    }

    /// <summary>
    /// Returns true only for an error whose code contains MSB6006 and whose file path contains
    /// .targets. A null event, code or file gives false.
    /// </summary>
    public static bool ShouldFilterErrorEvent(BuildErrorEventArgs errorEventArgs)
    {
      bool shouldFilter = false;

      // Workaround for the issues with 'makefile' terminating with 2 commands, part 1/2 (the 
      // other is in the AvrGcc.targets 'RunPerformPostBuildEventTaskOnExitCode' target).
      if ((errorEventArgs != null) &&
          (errorEventArgs.Code != null) && 
          (errorEventArgs.File != null) &&
          errorEventArgs.Code.IndexOf("MSB6006") != -1 && 
          errorEventArgs.File.IndexOf(".targets") != -1)
      {
        shouldFilter = true;
      }

      return shouldFilter;
    }

    public static bool ShouldFilterWarningEvent(BuildWarningEventArgs warningEvent)
    {
      bool shouldFilter = false;

      // No warning is filtered: the result is false for any input, including null.
      return shouldFilter;
    }

    private static BuildEventArgs GetBuildEventArgs(string outputMessage, string filePath, int lineNumber, int columnNumber, 
                                                    bool isWarning, bool isError)
    {
      BuildEventArgs buildEventArgs;

      // A warning takes precedence over an error, so with both flags set a BuildWarningEventArgs
      // is made, and with neither a BuildInformationEventArgs. All three get empty subcode, code
      // and sender, zero end line and column, and the same help keyword.
      if (!isWarning && !isError)
      {
        buildEventArgs = new BuildInformationEventArgs
          (string.Empty, string.Empty, filePath, lineNumber, columnNumber, 0, 0, outputMessage, "helpkeyword", string.Empty);
      }
      else if (!isWarning)
      {
        buildEventArgs = new BuildErrorEventArgs
          (string.Empty, string.Empty, filePath, lineNumber, columnNumber, 0, 0, outputMessage, "helpkeyword", string.Empty);
      }
      else
      {
        buildEventArgs = new BuildWarningEventArgs
          (string.Empty, string.Empty, filePath, lineNumber, columnNumber, 0, 0, outputMessage, "helpkeyword", string.Empty);
      }
      
      return buildEventArgs;
    }
  }
}
