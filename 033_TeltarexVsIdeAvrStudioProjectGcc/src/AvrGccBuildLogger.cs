/*
 * Logs MSBuild events for AVR GCC builds. Each build message goes to a shared processor together
 * with a toolchain-specific parser, which is fetched lazily, and the project output folder. When
 * the processor returns text, that text is queued for the output pane, and a task-list entry is
 * also queued if the message is a task item. Error and warning events pass through the processor's
 * filters. Warnings that carry the IAR tool marker in their File field are rebuilt with the
 * extracted file and message. Failures are reported to the status service rather than thrown.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;
	using System.IO;
	using System.Linq;

	using global::ObvaFen.Extensibility.Toolchain;
	using global::ObvaFen.Services;
	using global::ObvaFen.Utilities;
	using Teltarex.VsIde.AvrStudio.Project.Gcc.BuildLogger;
	using Teltarex.VsIde.AvrStudio.Project.Management;
	using Teltarex.VsIde.AvrStudio.Utils;

	using Microsoft.Build.Framework;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
 
	using Task = Microsoft.VisualStudio.Shell.TaskListItem;

	internal class AvrGccBuildLogger : ProjectBaseEx.IDEBuildLoggerEx
	{
		#region Fields
		
		/// <summary>
		/// Passed to the message processor, and combined with file paths pulled from IAR tool
		/// warnings.
		/// </summary>
		private readonly string _projectOutputFolder;
		/// <summary>
		/// Used in GetBuildLogOutputParser to look up the default toolchain that supplies the
		/// parser.
		/// </summary>
		private readonly string _toolchainName;
		private readonly string _toolchainFlavour;
		private readonly string _language;

		/// <summary>
		/// Cached parser. If any lookup step returns null it stays null, and the lookup is retried
		/// on the next message.
		/// </summary>
		private IBuildOutputLogParser _buildOutputLogParser;
		
		#endregion Fields

		#region Constructors and Destructors

		public AvrGccBuildLogger(IVsOutputWindowPane output, TaskProvider taskProvider, IVsHierarchy hierarchy, string projectOutputFolder, string toolchainName, string flavour, string language)
			: base(output, taskProvider, hierarchy)
		{
			this._projectOutputFolder = projectOutputFolder;
			this._toolchainName = toolchainName;
			this._toolchainFlavour = flavour;
			this._language = language;
		}
		#endregion Constructors and Destructors

		#region Methods

		protected override bool ProcessBuildMessage(BuildEventArgs buildEventArgsInput)
		{
			// Returns true only when text was queued. An exception is reported and leaves the
			// result false.
			bool messageDisplay = false;

			try
			{
				string formattedMessageToDisplay;
				IBuildOutputLogParser buildLogOutputParser = this.GetBuildLogOutputParser();

				// special handling of BuildMessageEventArgs because error/warning messages are sent as output messages
				bool IsTaskItemMessage;
                // The processor may return a different event than the input, and reports through
                // the out flag whether it belongs in the task list.
                BuildEventArgs buildEventArgsFinal = BuildLogMessageProcessor.ProcessBuildMessage(
                    buildLogOutputParser, _projectOutputFolder, buildEventArgsInput, 
                    this.OnFormatBuildLogMessage, out formattedMessageToDisplay, out IsTaskItemMessage);

                // Both a non-null final event and non-empty text are needed before anything is
                // queued.
                if (buildEventArgsFinal != null && !string.IsNullOrEmpty(formattedMessageToDisplay))
				{
					this.QueueOutputText(formattedMessageToDisplay);

					if (IsTaskItemMessage)
					{
						this.QueueTaskEvent(buildEventArgsFinal);
					}

					messageDisplay = true;
				}
			}
			catch (Exception ex)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Error, string.Format(Resources.CouldNotProcessOutputMessageInBuildLogger, ex.Message)));
			}

			return messageDisplay;
		}

		protected override void ErrorHandler(object sender, BuildErrorEventArgs errorEvent)
		{
			if (!ShouldFilterErrorEvent(errorEvent))
			{
				base.ErrorHandler(sender, errorEvent);
			}
		}

		protected override void WarningHandler(object sender, BuildWarningEventArgs warningEvent)
		{
			if (!ShouldFilterWarningEvent(warningEvent))
			{
				// Filtering comes first; only warnings that are kept get the IAR rewrite.
				base.WarningHandler(sender, this.SpecialCaseHandleForIARPragmaMessageWarning(warningEvent));
			}
		}

		/// <summary>
		/// Special Case for Handling IAR Pragma messages displayed as warnings
		/// IAR Toolchain reports A TOOL message as warning. No way to filter the message
		/// according to build output log message format. These type of warning messages are not supported
		/// in IAR compiler, hence this ugly workaround is done.
		/// </summary>
		/// <remarks>If there is any TOOL message reported as warning in the future, please add
		/// these messages as exception
		/// </remarks>
		/// <param name="warningEvent"></param>
		/// <returns></returns>
		private BuildWarningEventArgs SpecialCaseHandleForIARPragmaMessageWarning(BuildWarningEventArgs warningEvent)
		{
			// Only a File field that contains this exact marker is rewritten; every other warning
			// is returned unchanged.
			if (warningEvent.File.Contains("$$TOOL_BEGIN $$VERSION \"1\" $$MSG_BEGIN $$MSG_POS \"0\" \"0\" \"0\" \"0\" $$TYPE \"3\" $$TXT_BEGIN \""))
			{
				string filePath = this.GetFileName(warningEvent.File);
				string message = this.GetMessage(warningEvent.Message);

				// If either extraction is empty, the original warning is kept, so no half-built
				// event is produced.
				if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(message))
				{
					return warningEvent;
				}

				// The output-folder path is used when that file exists; otherwise the extracted
				// path is used as it is.
				string fileName = Path.Combine(this._projectOutputFolder, filePath);

				// The copy keeps every field except file and message. ProjectFile is set
				// afterwards because the constructor does not take it.
				return new BuildWarningEventArgs(
						warningEvent.Subcategory,
						warningEvent.Code,
						File.Exists(fileName) ? fileName : filePath,
						warningEvent.LineNumber,
						warningEvent.ColumnNumber,
						warningEvent.EndLineNumber,
						warningEvent.EndColumnNumber,
						message,
						warningEvent.HelpKeyword, 
						warningEvent.SenderName)
							{
								ProjectFile = warningEvent.ProjectFile,
							};
			}

			return warningEvent;
		}

		private string GetMessage(string msg)
		{
			// The message is the text before the first occurrence of this key, for example "abc"
			// from abc\n" $$TOOL_END.
			const string msgEndKey = @"\n"" $$TOOL_END";

			return this.GetContentBefore(msg, msgEndKey);
		}

		/// <summary>
		///  Gets the content before key
		/// </summary>
		/// <param name="line">The msg.</param>
		/// <param name="key"></param>
		/// <returns>content before key</returns>
		private string GetContentBefore(string line, string key)
		{
			// When the key is missing, IndexOf gives -1 and the loop runs zero times, so the
			// result is empty. That empty result makes the caller keep the original warning.
			int keyIndex = line.IndexOf(key);
			string messageBeforeKey = "";

			for (int lineCounter = 0; lineCounter < keyIndex; lineCounter++)
			{
				messageBeforeKey += line[lineCounter];
			}

			return messageBeforeKey;
		}

		private string GetFileName(string file)
		{
			const string beginFileKey = "$$TXT_BEGIN \"";
			const string endFileKey = "\"";

			return this.GetContentAfterKey(this.GetContentAfterKey(file, beginFileKey), endFileKey);
		}

		/// <summary>
		/// Gets the content after key
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		private string GetContentAfterKey(string text, string key)
		{
			int keyIndex = text.IndexOf(key);
			string contentAfterKey = "";

			keyIndex++;

			for (; keyIndex < text.Length; keyIndex++)
			{
				contentAfterKey += text[keyIndex];
			}

			return contentAfterKey;
		}

		protected override void OnTaskNavigate(Task task)
		{
			try
			{
				// A navigation failure is reported as a warning and does not propagate.
				NavigationHelper.NavigateToDocument(this.ServiceProvider, task);
			}
			catch (Exception ex)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Warning, string.Format(Resources.CouldNotNavigateToLocationInDocumentFromTask, ex.Message)));
			}
		}

		/// <summary>
		/// Walks from the toolchain service to the default toolchain for _toolchainName, then to
		/// its build-information provider and on to the parser. A null at any step returns null.
		/// </summary>
		private IBuildOutputLogParser GetBuildLogOutputParser()
		{
			if (_buildOutputLogParser == null)
			{
				var toolchainService = ATServiceProvider.ToolchainService;

				if (toolchainService != null)
				{
					var toolchain = toolchainService.GetDefaultToolchain(_toolchainName);

					if (toolchain != null)
					{
						var buildInformationProvider = toolchain.GetBuildInformationProvider();
						_buildOutputLogParser = buildInformationProvider != null ? buildInformationProvider.GetBuildLogOutputParser() : null;
					}
				}
			}

			return _buildOutputLogParser;
		}

		/// <summary>
		/// Passed to the processor as its formatting callback, so parsed messages use the base
		/// logger's error-message format.
		/// </summary>
		private string OnFormatBuildLogMessage(BuildOutputLogMessage buildLogMessage)
		{
			return base.GetFormattedErrorMessage(buildLogMessage.FilePath, buildLogMessage.LineNumber, buildLogMessage.ColumnNumber, buildLogMessage.IsWarning, buildLogMessage.IsError, buildLogMessage.IsInformation, buildLogMessage.ErrorNumber, buildLogMessage.LogMessageText);
		}
		
		#endregion Methods

		#region Filter the build error messages

		/// <summary>
		/// Both filters delegate to the shared processor, so errors and warnings follow the same
		/// rules as ProcessBuildMessage.
		/// </summary>
		private static bool ShouldFilterErrorEvent(BuildErrorEventArgs errorEvent)
		{
            return BuildLogMessageProcessor.ShouldFilterErrorEvent(errorEvent);
		}

		private static bool ShouldFilterWarningEvent(BuildWarningEventArgs warningEvent)
		{
            return BuildLogMessageProcessor.ShouldFilterWarningEvent(warningEvent);
		}
		#endregion
	}
}
