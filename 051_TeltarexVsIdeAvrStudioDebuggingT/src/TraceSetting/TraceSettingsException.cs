using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    /// Carries the validation status so the selector can collect failures into an
    /// AggregateException.
    /// </summary>
    internal class TraceSettingsException : Exception
    {
        public TraceSettingsStatus Status { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TraceSettingsException"/> class.
        /// </summary>
        public TraceSettingsException(TraceSettingsStatus status)
        {
            Status = status;
        }
    }
}
