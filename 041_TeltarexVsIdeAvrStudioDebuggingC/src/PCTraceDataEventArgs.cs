using System;
namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Class that holds the Pc change info, which used for the source line for coverage purpose
    /// </summary>
    public class PCTraceDataEventArgs : EventArgs
    {
        /// <summary>
        /// List of PC change info instances
        /// </summary>
        private System.Collections.Generic.IEnumerable<PCChangeInfo> _tracedata;
        /// <summary>
        /// Creates an instance for PCTraceDataEventargs
        /// </summary>
        /// <param name="traceData">List of PC change info instances</param>
        internal PCTraceDataEventArgs(System.Collections.Generic.IEnumerable<PCChangeInfo> traceData)
        {
            // The sequence is stored without copying; a lazy source is enumerated again by each
            // consumer.
            _tracedata = traceData;
        }
        /// <summary>
        /// Gets the list of PC change info
        /// </summary>
        public System.Collections.Generic.IEnumerable<PCChangeInfo> TraceData
        {
            get
            {
                return _tracedata;
            }
        }
    }
}
