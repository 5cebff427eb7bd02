/*
 * Fans each logging call out to every registered sink, in registration order, while holding a lock
 * on the logger. Log entries are filtered by severity, but project start and end calls always
 * reach every sink. An exception thrown by one sink is swallowed, so the remaining sinks still
 * receive the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConvertAVRtoXC8Wizard.Logger
{
    /// <summary>
    /// Logger that supports multiple loggers, called sinks. There can be multiple sinks like StatusBarSink, ConversionLog, XmlTransformationLog, etc.
    /// </summary>
    public class ImportSummaryLogger : IImportSummaryLogger
    {
        readonly List<ILoggerSink> registeredSinks;
        /// <summary>
        /// An entry passes when its numeric severity is at or below this value. With this default,
        /// Warning and any severity numbered below it are kept.
        /// </summary>
        public readonly int allowedLogVerbosity = (int)LogSeverity.Warning;

        public ImportSummaryLogger()
        {
            this.registeredSinks = new List<ILoggerSink>();
        }

        public ImportSummaryLogger(LogSeverity logVerbosity)
            : this()
        {
            allowedLogVerbosity = (int)logVerbosity;
        }

        public void RegisterSink(ILoggerSink sink)
        {
            // Null sinks are ignored, and so are sinks already registered, as judged by Equals.
            if (sink != null && !registeredSinks.Contains(sink))
            {
                registeredSinks.Add(sink);
            }
        }

        public void ClearSinks()
        {
            registeredSinks.Clear();
        }

        public void Write(LogEntry message)
        {
            if ((int)message.Severity <= allowedLogVerbosity)
            {
                write((x) =>
                {
                    x.Write(message);
                });
            }
        }

        public void WriteProjectConversionStart(string projectName)
        {
            // Not filtered by severity, so sinks always see project boundaries.
            write((x) =>
            {
                x.WriteProjectConversionStart(projectName);
            });
        }

        public void WriteProjectConversionEnd(ConversionStatus status)
        {
            write((x) =>
                {
                    x.WriteProjectConversionEnd(status);
                });
        }

        void write(Action<ILoggerSink> write)
        {
            // Locks the logger object itself, so only one write reaches the sinks at a time.
            lock (this)
            {
                foreach (var sink in registeredSinks)
                {
                    try
                    {
                        write(sink);
                    }
                    catch
                    {
                        // Logger failures should not stop conversion or break any call, so ignore.
                    }
                }
            }
        }
    }
}
