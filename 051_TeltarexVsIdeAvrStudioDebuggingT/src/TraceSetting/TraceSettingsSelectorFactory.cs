/*
 * Chooses which trace-settings selector the debugger uses for the current target. A simulator
 * start-up project gets a fixed selector. Otherwise the device's reported trace capability
 * decides, with MTB checked before nano trace, so a device reporting both is treated as MTB. Both
 * hardware paths share one expression-value calculator built on the target service, and each
 * calculator pairs a finder with the validator for that trace type. A null result means no
 * selector is available, either because the device supports neither trace type or because building
 * the selector threw.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceSetting;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    internal class SimulatorTraceSettingsSelector : ITraceSettingsSelector
    {
        /// <summary>
        /// Returns fixed settings without reading the target: start address 0 and trace size 30.
        /// </summary>
        public Dictionary<TraceSettings, ulong>? SelectTraceSettings()
        {
            return new Dictionary<TraceSettings, ulong>()
                       {
                           {TraceSettings.StartAddress, 0},
                           {TraceSettings.TraceSize, 30}
                       };
        }
    }

    internal class TraceSettingsSelectorFactory
    {
        public static ITraceSettingsSelector? CreateTraceSettingsSelector(ITargetService targetService, IDevicePropertyReader devicePropertyReader)
        {
            try
            {
                if (ProjectUtils.IsSimulatorSelectedInStartUpProject())
                {
                    return new SimulatorTraceSettingsSelector();
                }
                
                ExpressionValueCalculator expressionValueCalc =
                    new ExpressionValueCalculator(targetService);
                STraceSettingsFinder sCalculator = new STraceSettingsFinder(expressionValueCalc);

                if (devicePropertyReader.IsMtbSupported())
                {
                    MtbTraceSettingsValidator traceSettingsValidator = new MtbTraceSettingsValidator(devicePropertyReader);
                    LTraceSettingsFinder lCalculator = new LTraceSettingsFinder(expressionValueCalc);
                    TraceSettingsCalculator traceSettingsCalculatorS = new TraceSettingsCalculator(sCalculator, traceSettingsValidator);
                    TraceSettingsCalculator traceSettingsCalculatorL = new TraceSettingsCalculator(lCalculator, traceSettingsValidator);

                    // The MTB list holds the L-based calculator before the S-based one, and both
                    // use the same MTB validator instance.
                    return new TraceSettingsSelector(new List<ITraceSettingsCalculator>
                    {
                        traceSettingsCalculatorL,
                        traceSettingsCalculatorS
                    });
                }

                if (devicePropertyReader.IsNanoTraceSupported())
                {
                    NanoTraceSettingsValidator traceSettingsValidator = new NanoTraceSettingsValidator(devicePropertyReader);
                    TraceSettingsCalculator traceSettingsCalculatorS = new TraceSettingsCalculator(sCalculator, traceSettingsValidator);

                    return new TraceSettingsSelector(new List<ITraceSettingsCalculator>
                    {
                        traceSettingsCalculatorS
                    });
                }

                return null;
            }
            catch (Exception)
            {
                // Any exception while probing the project or device is swallowed and reported the
                // same way as an unsupported device, as no selector.
                return null;
            }
        }
    }
}
