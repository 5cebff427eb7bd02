/*
 * Immutable log record holding a severity, a message and an optional exception, stamped with the
 * local time when it is constructed and convertible to an XML element.
 */
using System;

using System.Xml.Linq; 

namespace ProjectImporter.Core.Logging
{
    public class LogEntry
    {
        DateTime dateTime;
        bool hasException;

        public LogSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set;}

        public LogEntry(LogSeverity severity, string message, Exception ex = null)
        {
            dateTime = DateTime.Now;
            Severity = severity;
            Message = message;
            Exception = ex;
            hasException = ex != null;
        }

        #region Public Methods
        public XElement ToXmlElement()
        {
            // The Exception element is always present and holds either the exception's ToString
            // text or an empty string; the time is formatted with the current culture.
            return new XElement("LogEntry",
                new XElement("Type", Severity),
                new XElement("DateTime", dateTime.ToString()),
                new XElement("Message", Message), 
                new XElement("Exception", (hasException ? Exception.ToString() : string.Empty)));
        }

        #endregion
    }
}
