/*
 * Names the two trace-buffer settings and the flags a validation can report. It also declares the
 * interfaces that find, validate, calculate or select settings as a dictionary keyed by setting.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    /// The two trace-buffer settings.
    /// </summary>
    public enum TraceSettings
    {
        StartAddress,
        TraceSize
    }

    /// <summary>
    /// Validation result; failures are combined as flags.
    /// </summary>
    [Flags]
    public enum TraceSettingsStatus
    {
        Ok = 0,
        /// <summary>
        /// Flags combine: an invalid start and an invalid size together give 3, and with undefined
        /// symbols the result is 7.
        /// </summary>
        StartAddressNotValid = 1,
        TraceSizeNotValid = 2,
        SymbolsNotDefined = 4
    }

    public interface ITraceSettingsFinder
    {
        Dictionary<TraceSettings, ulong> FindTraceSettings();
    }

    public interface ITraceSettingsValidator
    {
        TraceSettingsStatus Validate(Dictionary<TraceSettings, ulong> dictionary);
    }

    public interface ITraceSettingsCalculator
    {
        Dictionary<TraceSettings, ulong> CalculateTraceSettings();
    }

    public interface ITraceSettingsSelector
    {
        Dictionary<TraceSettings, ulong> SelectTraceSettings();
    }
}
