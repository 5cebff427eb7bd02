// The status family: what a component reports and how bad it is.
using System;
using System.Text;

namespace ObvaFen.Services
{
    /// <summary>
    /// Severities in rising order; a threshold compares them as numbers.
    /// </summary>
    public enum StatusSeverity
    {
        /// <summary>
        /// Aliases share one number: Undefined equals None, and Info and INFO equal Information.
        /// Comparisons and switch cases treat each alias exactly like the member it aliases.
        /// </summary>
        None,
        Undefined = None,
        Trace,
        Information,
        Info = Information,
        INFO = Information,
        Warning,
        WARNING = Warning,
        Error,
        ERROR = Error,
        /// <summary>
        /// High, Critical and Fatal rank above Error, so IsOk is false for them too.
        /// </summary>
        High,
        Critical,
        Fatal
    }

    public enum StatusResponse
    {
        None,
        Ok
    }

    public enum StatusGroup
    {
        Debugging = 22000,
        TargetEnvironment = 20000
    }

    public enum ServiceErrors
    {
        Target_StatusCode_NotConnected = 20001
    }

    public enum ObvaFenError
    {
        InvalidParameter = 1001
    }

    public enum ATMessageId
    {
        AVRGCC_PROJECTSYSTEM_MISC_ERRORS = 12000
    }

    public static class ResultCode
    {
        /// <summary>
        /// This is a plain int constant rather than an enum member, so it can be passed as a
        /// statusCode without a cast.
        /// </summary>
        public const int Error = 1000;
    }

    public static class StatusType
    {
        public const int Warning = 1002;
    }

    public interface IStatus
    {
        int StatusCode { get; }
        StatusSeverity Severity { get; }
        string Message { get; }
        string UserMessage { get; set; }
        string InteractiveMessageTitle { get; set; }
        Exception Exception { get; }
        string ModuleName { get; }
        bool IsLogged { get; set; }
        bool IsOk();
        string ToFormattedString();
    }

    public class Status : IStatus
    {
        public Status(int statusCode, StatusSeverity severity, string message)
            : this(statusCode, severity, message, null, null)
        {
        }

        public Status(int statusCode, StatusSeverity severity, string message, Exception exception)
            : this(statusCode, severity, message, exception, null)
        {
        }

        /// <summary>
        /// Only this constructor assigns the fields. The shorter forms chain here with a null
        /// exception and module name.
        /// </summary>
        public Status(int statusCode, StatusSeverity severity, string message, Exception exception, string moduleName)
        {
            StatusCode = statusCode;
            Severity = severity;
            Message = message;
            Exception = exception;
            ModuleName = moduleName;
        }

        /// <summary>
        /// An Ok response is an information; any other response is an error.
        /// </summary>
        public Status(int statusCode, StatusResponse response, string message)
            : this(statusCode, response == StatusResponse.Ok ? StatusSeverity.Information : StatusSeverity.Error, message)
        {
        }

        public int StatusCode { get; private set; }
        public StatusSeverity Severity { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// These three properties stay settable after construction, unlike the rest. The
        /// constructors leave them null or false.
        /// </summary>
        public string UserMessage { get; set; }
        public string InteractiveMessageTitle { get; set; }
        public Exception Exception { get; private set; }
        public string ModuleName { get; private set; }
        public bool IsLogged { get; set; }

        /// <summary>
        /// A status is ok while it is below an error.
        /// </summary>
        public bool IsOk()
        {
            // Example: Trace, Information and Warning give true. Undefined also gives true because
            // it equals None. Error, High, Critical and Fatal give false.
            return Severity < StatusSeverity.Error;
        }

        public override string ToString()
        {
            // The time is taken when ToString is called, not when the status was made. Severity
            // Warning, code 7 and message "disk" give "HH:mm:ss.fff: Warning 7 disk". An empty
            // message drops the trailing space as well as the text.
            return string.Format("{0}: {1} {2}{3}", DateTime.Now.ToString("HH:mm:ss.fff"), SeverityName(Severity), StatusCode,
                string.IsNullOrEmpty(Message) ? string.Empty : " " + Message);
        }

        public string ToFormattedString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Severity: " + SeverityName(Severity));
            text.AppendLine("Code: " + StatusCode);
            if (!string.IsNullOrEmpty(ModuleName))
                text.AppendLine("Module: " + ModuleName);
            text.AppendLine("Message: " + Message);
            // This walks down through InnerException and writes one line per level with the
            // exception's type name and message. No stack traces are written.
            for (Exception e = Exception; e != null; e = e.InnerException)
                text.AppendLine(e.GetType().Name + ": " + e.Message);
            return text.ToString();
        }

        private static string SeverityName(StatusSeverity severity)
        {
            // The explicit cases pin down names for values that have aliases, because
            // Enum.ToString does not specify which of several names sharing a value it returns.
            // Values without aliases, such as Trace or Fatal, fall to ToString.
            switch (severity)
            {
                case StatusSeverity.None: return "None";
                case StatusSeverity.Information: return "Information";
                case StatusSeverity.Warning: return "Warning";
                case StatusSeverity.Error: return "Error";
                default: return severity.ToString();
            }
        }
    }

    /// <summary>
    /// Carries a status out of a failed call.
    /// </summary>
    public class CoreException : Exception
    {
        /// <summary>
        /// A null status gives the default Exception message, no inner exception, and a null Status
        /// property.
        /// </summary>
        public CoreException(IStatus status)
            : base(status == null ? null : status.Message, status == null ? null : status.Exception)
        {
            Status = status;
        }

        public IStatus Status { get; private set; }
    }
}
