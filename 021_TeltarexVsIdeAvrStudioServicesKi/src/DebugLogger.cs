/*
 * Records timestamped byte traffic to a text file when a config file beside the executable turns
 * logging on, and otherwise hands out a logger that does nothing. DebugLoggerFactory reads
 * KitCommunicationServiceConfig.xml and checks that logging is on and a folder is named. It then
 * creates the folder if needed and names a new file from the current time and a caller-supplied
 * base name. A logger installed through SetDebugLogger takes precedence over all of this, and
 * callers must call Close to release the file.
 */
using System;
using System.Globalization;
using System.IO;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService
{
    /// <summary>
    /// Owns one StreamWriter for its lifetime, and each Write call appends one line and flushes it,
    /// so lines reach disk even if Close is never called.
    /// </summary>
    internal class DebugLogger : IDebugLogger
    {
        private readonly string _numberFromat;
        private readonly StreamWriter _streamWriter;

        internal DebugLogger(string logFileName, NumberFromat numberFromat)
        {
            // These are format strings for byte.ToString: "D" writes byte 10 as "10", while "X2"
            // pads to two hex digits and writes it as "0A".
            _numberFromat = numberFromat == NumberFromat.Decimal ? "D" : "X2";
            _streamWriter = new StreamWriter(logFileName);
        }

        public void Write(string identification, byte[] array)
        {
            // Each line starts with a month-first invariant timestamp with milliseconds and the
            // caller's tag, followed by every byte and a space; an empty array gives just the
            // prefix.
            _streamWriter.Write(
                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " +
                identification + ": ");
            foreach (byte b in array)
            {
                _streamWriter.Write(b.ToString(_numberFromat, CultureInfo.InvariantCulture));
                _streamWriter.Write(" ");
            }
            _streamWriter.WriteLine();
            _streamWriter.Flush();
        }

        public void Close()
        {
            _streamWriter.Close();
        }
    }
    /// <summary>
    /// Null-object logger returned when logging is off or the folder cannot be made, so callers can
    /// log without checking.
    /// </summary>
    internal class FakeLogger : IDebugLogger
    {
        public void Write(string identification, byte[] array)
        {
        }

        public void Close()
        {
        }
    }

    internal static class DebugLoggerFactory
    {
        /// <summary>
        /// Stays null unless SetDebugLogger is called, because the factory never stores the loggers
        /// it creates, so each call without an override opens a new file.
        /// </summary>
        private static IDebugLogger _debugLogger = null;
        private static readonly string StudioPath = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly IDebugLogger FakeLogger = new FakeLogger();
        private static readonly IStatusReportService StatusReportService = ATServiceProvider.StatusService;

        public static IDebugLogger GetDebugLoggerInstance(string baseName)
        {
            if (_debugLogger != null)
                return _debugLogger;

            LogFileSettings logFileSettings = GetLogFileSettings();
            if (IsLoggingConfigured(logFileSettings))
            {
                var directoryCreated = TryCreateDirectoryIfItDoesntExists(logFileSettings.LogFolder);
                if (directoryCreated)
                {
                    var logFileName = GetLogFileName(logFileSettings, baseName);
                    return new DebugLogger(logFileName, logFileSettings.LogNumberFromat);
                }
                else
                {
                    // A folder that cannot be created is reported as a warning instead of being
                    // thrown, and the caller gets the no-op logger.
                    var status = new Status(
                        1000,
                        StatusSeverity.Warning,
                        "Kit data logging not started -> LogFolder creation failed");
                    if (StatusReportService != null)
                        ATServiceProvider.StatusService.ReportStatus(status);
                }
            }

            return FakeLogger;
        }

        /// <summary>
        /// Returns null when the config file is absent. Missing elements fall back to logging off,
        /// an empty folder and hexadecimal output. EnableLogging counts only "Yes" and NumberFormat
        /// only "Decimal", both ignoring case, and any other text gives the default.
        /// </summary>
        private static LogFileSettings GetLogFileSettings()
        {
            LogFileSettings result = null;
            var pathToConfigFile = Path.Combine(StudioPath, "KitCommunicationServiceConfig.xml");
            if (File.Exists(pathToConfigFile))
            {
                var xmlDocument = System.Xml.Linq.XElement.Load(pathToConfigFile);
                var enableLogging = xmlDocument.Element("EnableLogging");
                var logFolder = xmlDocument.Element("LogFolder");
                var logNumberFormat = xmlDocument.Element("NumberFormat");
                bool currentEnableLoggingSetting = false;
                string currentLogFolderPath = string.Empty;
                NumberFromat currentLogNumberFormat = NumberFromat.HexaDecimal;
                if (enableLogging != null)
                {
                    currentEnableLoggingSetting = string.Equals(enableLogging.Value, "Yes", StringComparison.OrdinalIgnoreCase);
                }
                if (logFolder != null) currentLogFolderPath = logFolder.Value;
                if (logNumberFormat != null)
                {
                    currentLogNumberFormat = string.Equals(logNumberFormat.Value, "Decimal",
                        StringComparison.OrdinalIgnoreCase)
                        ? NumberFromat.Decimal
                        : NumberFromat.HexaDecimal;
                }

                result = new LogFileSettings(currentEnableLoggingSetting, currentLogFolderPath, currentLogNumberFormat);
            }
            return result;
        }

        private static bool IsLoggingConfigured(LogFileSettings logFileSettings)
        {
            var configured = false;
            if (logFileSettings != null)
            {
                // A whitespace-only folder name counts as not configured, so no directory creation
                // is attempted for it.
                configured = logFileSettings.EnableLogging && !string.IsNullOrWhiteSpace(logFileSettings.LogFolder);
            }
            return configured;
        }

        /// <summary>
        /// Returns true if the directory already exists or was created, and turns any exception
        /// from CreateDirectory into false.
        /// </summary>
        private static bool TryCreateDirectoryIfItDoesntExists(string dirctoryPath)
        {
            var createStatus = Directory.Exists(dirctoryPath);
            if (!createStatus)
            {
                try
                {
                    Directory.CreateDirectory(dirctoryPath);
                    createStatus = true;
                }
                catch (Exception)
                {
                    createStatus = false;
                }
            }
            return createStatus;
        }

        private static string GetLogFileName(LogFileSettings logFileSettings, string baseName)
        {
            // The invariant default date format contains slashes and colons, which Windows file
            // names reject, so they become dots and apostrophes. For example, base
            // "SerialKit-COM3" gives "<timestamp>_SerialKit-COM3.txt" in the log folder.
            string filetName = DateTime.Now.ToString(CultureInfo.InvariantCulture).Replace(":", "'").Replace("/","." ) + "_" + baseName;
            var absolutePath = Path.Combine(logFileSettings.LogFolder, filetName);
            var completeFileName = absolutePath + ".txt";
            return completeFileName;
        }

        /// <summary>
        /// Passing null restores config-driven creation on the next call.
        /// </summary>
        public static void SetDebugLogger(IDebugLogger debugLogger)
        {
            _debugLogger = debugLogger;
        }

        private class LogFileSettings
        {
            public LogFileSettings(bool enableLogging, string logFolder, NumberFromat logNumberFromat)
            {
                EnableLogging = enableLogging;
                LogFolder = logFolder;
                this.LogNumberFromat = logNumberFromat;
            }

            public bool EnableLogging { get; private set; }

            public string LogFolder { get; private set; }

            public NumberFromat LogNumberFromat { get; private set; }
        }
    }
}
