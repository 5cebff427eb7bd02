/*
 * Log severity levels, distinct powers of two from Fatal 1 to Trace 32.
 */
namespace ProjectImporter.Core.Logging
{
    public enum LogSeverity
    {
        Trace = 32,
        Success = 16,
        Info = 8,
        Warning = 4,
        Error = 2,
        Fatal = 1
    }
}
