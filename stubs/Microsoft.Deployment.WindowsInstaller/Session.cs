// Stand-in for the installer host's custom action API (outside code, not served by any registry):
// a session that holds the installer's properties and keeps its log; the host itself is not here.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public enum ActionResult
    {
        Success,
        Failure
    }

    public enum MessageResult
    {
        None
    }

    public enum InstallMessage
    {
        ActionData
    }

    public class Record : IDisposable
    {
        private readonly string[] fields;

        public Record(int fieldCount)
        {
            fields = new string[fieldCount + 1];
        }

        public void SetString(int field, string value)
        {
            fields[field] = value;
        }

        internal string GetString(int field)
        {
            return fields[field];
        }

        public void Dispose()
        {
        }
    }

    public class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// The lines written through Log and Message, in order.
        /// </summary>
        public List<string> LogLines { get; } = new List<string>();

        /// <summary>
        /// An unset property reads as the empty string.
        /// </summary>
        public string this[string property]
        {
            get { string value; return properties.TryGetValue(property, out value) ? value : string.Empty; }
            set { properties[property] = value; }
        }

        public void Log(string msg)
        {
            LogLines.Add(msg);
        }

        public void Log(string format, params object[] args)
        {
            LogLines.Add(string.Format(format, args));
        }

        /// <summary>
        /// The message's field 0 goes to the log; no dialog answers here.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            LogLines.Add(record.GetString(0));
            return MessageResult.None;
        }
    }
}
