using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    ///     Implementation of the ITraceSettingsSelector interface.
    /// </summary>
    internal class TraceSettingsSelector : ITraceSettingsSelector
    {
        private readonly List<ITraceSettingsCalculator> _traceSettingsCalculators;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TraceSettingsSelector"/> class.
        /// </summary>
        /// <param name="traceSettingsCalculators">
        ///     List of the different trace settings calculators.
        /// </param>
        public TraceSettingsSelector(List<ITraceSettingsCalculator> traceSettingsCalculators)
        {
            if (traceSettingsCalculators == null)
            {
                throw new ArgumentNullException("traceSettingsCalculators");
            }
            this._traceSettingsCalculators = traceSettingsCalculators;
        }

        /// <summary>
        ///     Selects the trace-buffer settings by iterating over all trace settings calculators.
        /// </summary>
        /// <returns>
        ///     Trace-buffer settings of the first trace settings calculator being successful.
        /// </returns>
        public Dictionary<TraceSettings, ulong> SelectTraceSettings()
        {
            var traceSettingsDictioary = new Dictionary<TraceSettings, ulong>();

            int traceSettingsCalculatorCount = _traceSettingsCalculators.Count;

            var exceptions = new List<Exception>();

            // Calculators are tried in list order and the first success wins, so list order sets
            // the priority.
            for ( int i = 0; i < traceSettingsCalculatorCount; ++i )
            {
                try
                {
                    // Only TraceSettingsException is caught; any other exception propagates and
                    // stops the search.
                    traceSettingsDictioary = _traceSettingsCalculators[i].CalculateTraceSettings();
                }
                catch(TraceSettingsException ex)
                {
                    exceptions.Add(ex);
                    continue;   // Ignore
                }
                // Stops at the first calculator that returns validated settings.
                break;
            }

            // Throws only when every calculator failed. With an empty list both counts are zero,
            // so it throws an AggregateException with no inner exceptions.
            if( exceptions.Count == traceSettingsCalculatorCount )
                throw new AggregateException(exceptions);

            return traceSettingsDictioary;
        }
    }
}
