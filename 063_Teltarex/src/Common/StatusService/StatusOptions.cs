namespace Teltarex.Common.StatusService
{
    /// <summary>
    /// Carries the status log options passed to the StatusReportService.
    /// </summary>
    internal class StatusOptions
    {
        /// <summary>
        /// A null value here is compared like any other value against the last known folder.
        /// </summary>
        public string LogFolderLocation { get; set; }
    }
}
