/*
 * An immutable log record, stamped with the local time when it is constructed and rendered as an
 * XML element on request.
 */
using System;
using System.Xml.Linq;

namespace ConvertAVRtoXC8Wizard.Logger
{
    public class LogEntry
    {
        private DateTime dateTime;
        private readonly bool hasException;

        public LogEntry(LogSeverity severity, string message, Exception ex = null)
        {
            // Uses local time; ToXmlElement later formats it with the current culture's default
            // format.
            dateTime = DateTime.Now;
            this.Severity = severity;
            this.Message = message;
            this.Exception = ex;
            this.hasException = ex != null;
        }

        public LogSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        public XElement ToXmlElement()
        {
            // The Exception element is always emitted and holds an empty string when there is no
            // exception. Type holds the enum value's name.
            return new XElement("LogEntry",
                new XElement("Type", this.Severity),
                new XElement("DateTime", this.dateTime.ToString()),
                new XElement("Message", this.Message),
                new XElement("Exception", hasException ? this.Exception.ToString() : string.Empty));
        }
    }
}
