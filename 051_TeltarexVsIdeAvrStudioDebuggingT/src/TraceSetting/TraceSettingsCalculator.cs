using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    ///     Calculates the trace-buffer settings (trace-size and start-address).
    /// </summary>
    internal class TraceSettingsCalculator : ITraceSettingsCalculator
    {
        private readonly ITraceSettingsFinder _traceSettingsFinder;

        private readonly ITraceSettingsValidator _validator;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TraceSettingsCalculator"/> class.
        /// </summary>
        /// <param name="traceSettingsFinder">
        ///     The finder for trace-settings (trace-size and start-address).
        /// </param>
        /// <param name="validator">
        ///     Trace Settings  validator
        /// </param>
        public TraceSettingsCalculator(ITraceSettingsFinder traceSettingsFinder, ITraceSettingsValidator validator)
        {
            if (traceSettingsFinder == null)
            {
                throw new ArgumentNullException("traceSettingsFinder");
            }
            this._traceSettingsFinder = traceSettingsFinder;

            if (validator == null )
            {
                throw new ArgumentNullException("validator");
            }
            this._validator = validator;
        }

        /// <summary>
        ///     Executes the calculation of the trace-buffer settings.
        /// </summary>
        /// <returns>
        ///     Dictionary with trace-settings (trace-size and start-address).
        /// </returns>
        public Dictionary<TraceSettings, ulong> CalculateTraceSettings()
        {
            // This is empty when either symbol is missing; the validator maps that to
            // SymbolsNotDefined, so the missing case still ends in an exception.
            var traceSettings = _traceSettingsFinder.FindTraceSettings();

            var traceSettingsStatus = _validator.Validate(traceSettings);
            // The status may combine flags, such as StartAddressNotValid with TraceSizeNotValid.
            // Any non-Ok value throws, so callers never receive settings that failed validation.
            if ( traceSettingsStatus != TraceSettingsStatus.Ok )
            {
                // TraceSettingsSelector catches only this exception type and then tries its next
                // calculator.
                throw new TraceSettingsException(traceSettingsStatus);
            }

            return traceSettings;
        }
    }
}
