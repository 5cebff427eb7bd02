/*
 * Sends log entries and project start and end markers to every registered sink, dropping entries
 * that are more verbose than a threshold. Each call goes through one locked loop that keeps a
 * failing sink from stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectImporter.Core.Logging
{
    public class ImportSummaryLogger
    {
        readonly List<ILoggerSink> registeredSinks;
        public readonly int allowedLogVerbosity;

        public ImportSummaryLogger()
        {
            registeredSinks = new List<ILoggerSink>();
            // Default threshold of 4: an entry passes when its severity, cast to int, is 4 or
            // less.
            allowedLogVerbosity = 4;
        }

        public ImportSummaryLogger(LogSeverity logVerbosity):this()
        {
            this.allowedLogVerbosity = (int)logVerbosity;
        }

        public void RegisterSink(ILoggerSink sink)
        {
            // Null sinks and sinks already present (compared by Equals) are ignored, so a sink
            // registered twice still receives each entry once.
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
            // Filter messages based on verbosity.
            if ((int)message.Severity > allowedLogVerbosity)
            {
                return;
            }
            write(x => x.Write(message));
        }

        #region Project wise Logging 
        internal void WriteProjectConversionStart(string projectName)
        {
            write(x => x.WriteProjectConversionStart(projectName));
        }

        internal void WriteProjectConversionEnd(ConversionStatus status)
        {
            write(x => x.WriteProjectConversionEnd(status));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Locks the logger so that concurrent writes reach the sinks one at a time; an exception
        /// from one sink is swallowed and the loop moves on to the next.
        /// </summary>
        private void write(Action<ILoggerSink> write)
        {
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
                        // It is possible that Sink has implementation errors. Ignore them so that other sinks are not affected.
                    }
                }
            }
        }
        #endregion
    }
}
