/*
 * Translates Visual Studio pass count, enable state and condition settings into key and value
 * pairs of a target breakpoint property dictionary. Each method writes through the indexer, so it
 * overwrites earlier values for its keys. A style or state a method does not handle leaves the
 * dictionary untouched.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    internal static class DebugBPHelper
    {
        /// <summary>
        /// With no pass count style, the breakpoint gets IgnoreCount 1 and type "always". The other
        /// styles pass dwPassCount through with "equals", "equalorgreater" or "multiple", so
        /// BP_PASSCOUNT_MOD with a count of 3 gives IgnoreCount 3 and type "multiple".
        /// </summary>
        internal static void ModifyBreakPointPassCountProperties(IDictionary<string, object> breakpointData,
            BP_PASSCOUNT bpPassCount)
        {
            switch (bpPassCount.stylePassCount)
            {
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_NONE:
                    breakpointData["IgnoreCount"] = 1;
                    breakpointData["IgnoreType"] = "always";
                    break;
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL:
                    breakpointData["IgnoreCount"] = bpPassCount.dwPassCount;
                    breakpointData["IgnoreType"] = "equals";
                    break;
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL_OR_GREATER:
                    breakpointData["IgnoreCount"] = bpPassCount.dwPassCount;
                    breakpointData["IgnoreType"] = "equalorgreater";
                    break;
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_MOD:
                    breakpointData["IgnoreCount"] = bpPassCount.dwPassCount;
                    breakpointData["IgnoreType"] = "multiple";
                    break;
            }
        }

        /// <summary>
        /// Only the enabled and disabled states set Enabled; any other pending state leaves the key
        /// as it was.
        /// </summary>
        internal static void ModifyBreakPointEnableProperty(IDictionary<string, object> breakpointData,
            enum_PENDING_BP_STATE state)
        {
            if (state == enum_PENDING_BP_STATE.PBPS_ENABLED)
            {
                breakpointData["Enabled"] = true;
            }
            else if (state == enum_PENDING_BP_STATE.PBPS_DISABLED)
            {
                breakpointData["Enabled"] = false;
            }
        }
        /// <summary>
        /// Sets Condition plus one style flag but removes no keys, so a flag written by an earlier
        /// style stays in the dictionary; BP_COND_NONE writes nothing.
        /// </summary>
        internal static void ModifyBreakpointConditionalProperties(IDictionary<string, object> breakpointData,
            BP_CONDITION condition)
        {
            if (condition.styleCondition == enum_BP_COND_STYLE.BP_COND_WHEN_TRUE)
            {
                breakpointData["Condition"] = condition.bstrCondition;
                breakpointData["IsTrue"] = true;
            }
            else if (condition.styleCondition == enum_BP_COND_STYLE.BP_COND_WHEN_CHANGED)
            {
                breakpointData["Condition"] = condition.bstrCondition;
                breakpointData["HasChanged"] = true;
            }
        }
    }
}
