/*
 * Turns a DataBreakpointInfo into the key/value property map the target's breakpoint service
 * takes, tagged with the processor context id given at construction. GetBreakpointProperties fills
 * a fresh dictionary in a fixed order: general, mask, condition and hit-count entries. Optional
 * parts are added only when the config carries them. UpdateHitCountProperties is public so the
 * proxy can apply a new hit count to a map read back from the target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ObvaFen.Services;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    internal class DataBreakpointPropertyBuilder
    {
        public DataBreakpointPropertyBuilder(string processorContextId) 
        {
            ProcessesContextid = processorContextId;
        }

        protected string ProcessesContextid
        {
            get;
            set;
        }
        
        public Dictionary<String, Object> GetBreakpointProperties(DataBreakpointInfo bp) 
        {
            var breakpointProperties = new Dictionary<string, object>();
            UpdateGeneralProperties(bp, breakpointProperties);
            UpdateLocationMaskProperty(bp, breakpointProperties);
            UpdateDataMaskProperties(bp, breakpointProperties);
            UpdateConditionProperties(bp, breakpointProperties);
            UpdateHitCountProperties(bp.Config.HitCountInfo, bp.CurrentHitCount, breakpointProperties) ;
            return breakpointProperties;
        }

        private void UpdateGeneralProperties(DataBreakpointInfo bp, Dictionary<string, object> properties)
        {
            properties.Add("Location", bp.Config.Location);
            properties.Add("BreakpointType", 2 );
            // Size is sent only when a byte count is set; the Mega and XMega validators reject a
            // set ByteCount.
            if ( null != bp.Config.ByteCount )
            {
                properties.Add("Size", bp.Config.ByteCount);
            }
            
            // AccessMode goes as its integer enum value, not its name.
            properties.Add("AccessMode", Convert.ToInt32(bp.Config.AccessMode));
            properties.Add("Enabled", bp.Config.Enable);
            // The context list holds the one id passed to the constructor, which may be an empty
            // string.
            properties.Add("ContextIds", new List<String> { ProcessesContextid });
            properties.Add("ID", bp.Id);
        }

        private static void UpdateConditionProperties(DataBreakpointInfo bp , Dictionary<string, object> properties)
        {
            if (null != bp.Config.Condition  )
            {
                // The condition type is sent as the invariant-culture string of its integer value,
                // so enum value 3 becomes "3".
                var conditionType = Convert.ToInt32(bp.Config.Condition.ConditionType).ToString(CultureInfo.InvariantCulture);
                properties.Add("NonIntrusiveCondition", conditionType);
                // Each input is added only when it has a value, so a condition with only the first
                // input set sends only ConditionInput1.
                if (bp.Config.Condition.ConditionInput1.HasValue)
                {
                    properties.Add("ConditionInput1", bp.Config.Condition.ConditionInput1);
                }

                if (bp.Config.Condition.ConditionInput2.HasValue)
                {
                    properties.Add("ConditionInput2", bp.Config.Condition.ConditionInput2);
                }
            }
        }

        private static void UpdateDataMaskProperties(DataBreakpointInfo bp , Dictionary<string, object> properties)
        {
            if (null != bp.Config.DataMask )
            {
                // DataMask and LocationMask both Add the key Mask, and Dictionary.Add throws on an
                // existing key, so one map can carry at most one of them.
                properties.Add("Mask", bp.Config.DataMask.CompareDataMask );
                properties.Add("MaskValue", bp.Config.DataMask.CompareData);
            }
        }

        private static void UpdateLocationMaskProperty(DataBreakpointInfo bp , Dictionary<string, object> properties)
        {
            if (null != bp.Config.LocationMask)
            {
                properties.Add("Mask", bp.Config.LocationMask);
            }
        }
 
        /// <summary>
        /// A null hit-count info leaves the map unchanged and sends no HitCount at all.
        /// </summary>
        public static void UpdateHitCountProperties(DataBreakpointHitCountInfo hitcountInfo, uint currentHitCount, Dictionary<string, object> properties)
        {
            if (null != hitcountInfo)
            {
                ModifyBreakPointPassCountProperties(properties, hitcountInfo);

                //To set the current hit count
                properties.Remove("HitCount");
                // Remove before Add lets this run on a map read back from the target that already
                // holds HitCount; the current count is stored here, not the configured one.
                properties.Add("HitCount", currentHitCount);
            }
        }

        private static void ModifyBreakPointPassCountProperties(IDictionary<string, object> breakpointData, DataBreakpointHitCountInfo hitCountInfo)
        {
            // Writes use the indexer so that entries already read from the target are overwritten.
            // NONE becomes IgnoreCount 1 with type always; the other styles carry HitCount, e.g.
            // EQUAL with HitCount 5 gives 5 and equals. Any other style leaves both keys as they
            // were.
            switch (hitCountInfo.HitCountType)
            {
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_NONE :
                    breakpointData["IgnoreCount"] = 1;
                    breakpointData["IgnoreType"] = "always";
                    break;

                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL:
                    breakpointData["IgnoreCount"] = hitCountInfo.HitCount;
                    breakpointData["IgnoreType"] = "equals";
                    break;

                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL_OR_GREATER :
                    breakpointData["IgnoreCount"] = hitCountInfo.HitCount;
                    breakpointData["IgnoreType"] = "equalorgreater";
                    break;

                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_MOD :
                    breakpointData["IgnoreCount"] = hitCountInfo.HitCount;
                    breakpointData["IgnoreType"] = "multiple";
                    break;

            }
        }
    }
}
