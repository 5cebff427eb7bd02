// The component resolution's log: each step goes to the studio's output window.
using ObvaFen.Services;

namespace Acme.Utils.AcmeDebugStatus
{
    public static class AcmeStatusInfoLogger
    {
        private const string PanelName = "Acme";

        public static void Info(string message)
        {
            Write("Info: " + message, StatusSeverity.Information);
        }

        public static void Success(string message)
        {
            Write("Success: " + message, StatusSeverity.Information);
        }

        public static void Error(string message)
        {
            Write("Error: " + message, StatusSeverity.Error);
        }

        /// <summary>
        /// Without a status service (no shell) the message is dropped.
        /// </summary>
        private static void Write(string text, StatusSeverity severity)
        {
            var statusService = ATServiceProvider.StatusService;
            if (statusService != null)
            {
                statusService.WriteOutputWindow(text, PanelName, severity);
            }
        }
    }
}
