/*
 * Represents one breakpoint bound on the target, identified by the ID entry of its property
 * dictionary, and carries out Visual Studio's requests on it through the IBreakpoints proxy. The
 * constructor registers the object with the DebugEngine. Delete unregisters it once the target has
 * removed the breakpoint, and also releases the code context pointer held by its resolution.
 * Condition and pass count changes rewrite the shared property dictionary and send all of it back
 * through Change, while hit counts are read from and written to the target's own properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DebugBoundBreakpoint : IDebugBoundBreakpoint2
    {
        private readonly IBreakpoints m_breakpointsProxy;
        private readonly string m_breakpointId;
        private readonly DebugEngine m_debugEngine;
        /// <summary>
        /// The dictionary passed in is kept by reference, so SetCondition and SetPassCount also
        /// change the caller's dictionary.
        /// </summary>
        private readonly Dictionary<string, object> m_breakpointData;
        private readonly IDebugPendingBreakpoint2 m_pendingBreakpoint;
        private readonly IDebugBreakpointResolution2 m_resolution;
        /// <summary>
        /// Holds the last hit count read from the target; GetHitCount refreshes it and SetHitCount
        /// resets it to 0.
        /// </summary>
        private UInt32 m_hitCount;

        /// <summary>
        /// A one-element array holding the current state; GetState copies element 0 out.
        /// </summary>
        private enum_BP_STATE[] m_state = new enum_BP_STATE[1];

        public DebugBoundBreakpoint(IDebugPendingBreakpoint2 pendingBreakpoint, IDebugBreakpointResolution2 resolution,
            IBreakpoints breakpointProxy, DebugEngine engine,
            Dictionary<string, object> breakpointData)
        {
            m_pendingBreakpoint = pendingBreakpoint;
            m_resolution = resolution;
            m_breakpointsProxy = breakpointProxy;
            m_debugEngine = engine;
            m_breakpointData = breakpointData;

            // Without an Enabled key, the state stays at the enum's zero value; an Enabled value
            // that is not a bool counts as enabled.
            if (m_breakpointData.ContainsKey("Enabled"))
            {
                try
                {
                    if ((bool) m_breakpointData["Enabled"])
                    {
                        m_state[0] = enum_BP_STATE.BPS_ENABLED;
                    }
                    else
                    {
                        m_state[0] = enum_BP_STATE.BPS_DISABLED;
                    }
                }
                catch (InvalidCastException)
                {
                    m_state[0] = enum_BP_STATE.BPS_ENABLED;
                }
            }
            m_hitCount = 0;

            // A non-string ID leaves m_breakpointId null, whereas GetHitCount and SetHitCount read
            // the ID entry through ToString.
            if (m_breakpointData.ContainsKey("ID"))
            {
                m_breakpointId = m_breakpointData["ID"] as string;
            }

            // Each instance is registered with the engine as soon as it is created, and Delete
            // unregisters it.
            m_debugEngine.AddBoundBreakpoint(this);
        }

        public string GetId()
        {
            return m_breakpointId;
        }
        #region IDebugBoundBreakpoint2 Members

        int IDebugBoundBreakpoint2.Delete()
        {
            Trace.WriteLine("**IDebugBoundBreakpoint2.Delete, bp: " + m_breakpointId);
            // A second Delete does nothing and returns S_OK.
            if (m_state[0] == enum_BP_STATE.BPS_DELETED)
            {
                Trace.WriteLine("**IDebugBoundBreakpoint2.Delete, bp: " + m_breakpointId + " already deleted, return");
                return Constants.S_OK;
            }
            // Local state changes only after the target confirms removal. If Remove fails, the
            // breakpoint stays registered and not deleted, and the method returns S_FALSE.
            if (m_breakpointsProxy.Remove(new List<string>(new[] {m_breakpointId})))
            {
                m_state[0] = enum_BP_STATE.BPS_DELETED;
                m_debugEngine.RemoveBoundBreakpoint(this);
                var infoArr = new BP_RESOLUTION_INFO[1];
                // Fetches the resolution location in order to release the reference on the code
                // context pointer that BpResolutionHelper took or created. A zero pointer is
                // skipped, as happens for a line resolution built without target properties.
                m_resolution.GetResolutionInfo(enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION, infoArr);
                if(infoArr[0].bpResLocation.unionmember1 != IntPtr.Zero)
                    Marshal.Release(infoArr[0].bpResLocation.unionmember1);
                Trace.WriteLine("**IDebugBoundBreakpoint2.Delete, bp: " + m_breakpointId + " was deleted successfully");
                return Constants.S_OK;
            }
            Trace.WriteLine("**IDebugBoundBreakpoint2.Delete, bp: " + m_breakpointId + " delete failed");
            return Constants.S_FALSE;
        }

        int IDebugBoundBreakpoint2.Enable(int fEnable)
        {
            // Enabling or disabling a deleted breakpoint does nothing and still reports S_OK.
            if (m_state[0] == enum_BP_STATE.BPS_DELETED)
            {
                Trace.WriteLine(
                    "**IDebugBoundBreakpoint2.Enable(" + (fEnable != 0 ? "true" : "false") + "), bp: " +
                    m_breakpointId + " already deleted, return");
                return Constants.S_OK;
            }
            Trace.WriteLine("**IDebugBoundBreakpoint2.Enable(" + (fEnable != 0 ? "true" : "false") + "), bp: " +
                            m_breakpointId);
            // The state is set to the requested value before the target call, so it keeps that
            // value even when the call fails and S_FALSE is returned.
            m_state[0] = (fEnable != 0) ? enum_BP_STATE.BPS_ENABLED : enum_BP_STATE.BPS_DISABLED;
            if (fEnable != 0)
            {
                if (m_breakpointsProxy.Enable(new List<string>(new[] {m_breakpointId})))
                {
                    m_state[0] = enum_BP_STATE.BPS_ENABLED;
                    return Constants.S_OK;
                }
                return Constants.S_FALSE;
            }
            if (m_breakpointsProxy.Disable(new List<string>(new[] {m_breakpointId})))
            {
                m_state[0] = enum_BP_STATE.BPS_DISABLED;
                return Constants.S_OK;
            }

            return Constants.S_FALSE;
        }

        int IDebugBoundBreakpoint2.GetBreakpointResolution(out IDebugBreakpointResolution2 ppBpResolution)
        {
            ppBpResolution = m_resolution;
            return Constants.S_OK;
        }

        int IDebugBoundBreakpoint2.GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
        {
            Trace.WriteLine("**IDebugBoundBreakpoint2.GetPendingBreakpoint ");
            // If the target reports a non-empty error for this breakpoint, a warning about its
            // condition is shown before the pending breakpoint is returned. The dialog is skipped
            // when no dialog service is available.
            if(m_breakpointsProxy.GetError(m_breakpointId) != string.Empty)
            {
                var messageWindow = ATServiceProvider.DialogService;
                if(messageWindow != null)
                    messageWindow.ShowDialog(null, "The breakpoint condition could not be evaluated.", "Breakpoint Condition", null, DialogIcon.Warning);
            }
            ppPendingBreakpoint = m_pendingBreakpoint;
            return Constants.S_OK;
        }

        int IDebugBoundBreakpoint2.GetState(enum_BP_STATE[] pState)
        {
            pState[0] = m_state[0];
            return Constants.S_OK;
        }

        int IDebugBoundBreakpoint2.GetHitCount(out uint pdwHitCount)
        {
            // pdwHitCount starts at 0, so the early return below reports 0 rather than the cached
            // count; that return is taken when the target has no properties for the ID.
            pdwHitCount = 0;
            if (m_breakpointData.ContainsKey("ID"))
            {
                var id = m_breakpointData["ID"].ToString();
                var proxy = m_breakpointsProxy.GetProperties(id);
                if(proxy == null)
                {
                    Trace.WriteLine("Could not fetch breakpoint properties for "+id);
                    return Constants.S_OK;
                }

                Dictionary<string, object> dic = proxy.GetProperties();
                // Without a HitCount property, the cached count from an earlier call is returned.
                if (dic.ContainsKey("HitCount"))
                {
                    // Convert.ToUInt32 accepts whatever numeric or string type the property holds,
                    // for example a long 7 or the text "7".
                    m_hitCount = (UInt32) Convert.ToUInt32(dic["HitCount"]);
                }
            }
            pdwHitCount = m_hitCount;

            return Constants.S_OK;
        }

        int IDebugBoundBreakpoint2.SetHitCount(UInt32 dwHitCount)
        {
            // Only a value that differs from the cached count reaches the target. The cache is
            // then set to 0 rather than to the new value, so the next GetHitCount reads the count
            // back from the target. For example, a cached 5 with a requested 0 sends HitCount 0 to
            // the target.
            if (m_hitCount >= 0 && m_hitCount != dwHitCount)
            {
                m_hitCount = 0;
                if (m_breakpointData.ContainsKey("ID"))
                {
                    var id = m_breakpointData["ID"].ToString();
                    var proxy = m_breakpointsProxy.GetProperties(id);
                    if (proxy == null)
                    {
                        System.Diagnostics.Trace.WriteLine("SetHitCount: Could not fetch breakpoint properties for " + id);
                        return Constants.S_OK;
                    }
                    Dictionary<string, object> dic = proxy.GetProperties();
                    // The old entry is removed first because Add throws on an existing key.
                    dic.Remove("HitCount");
                    dic.Add("HitCount", dwHitCount);
                    // The result of Change is not checked, and the method reports S_OK on every
                    // path.
                    m_breakpointsProxy.Change(new BreakpointData(dic));
                }
            }

            return Constants.S_OK;
        }

        int IDebugBoundBreakpoint2.SetCondition(BP_CONDITION bpCondition)
        {
            Trace.WriteLine("**IDebugBoundBreakpoint2.SetCondition " + bpCondition.bstrCondition + " " +
                            bpCondition.styleCondition);

            // All three condition keys are cleared first so that the Add calls below cannot hit an
            // existing key and no flag from an earlier style survives. A style not listed below
            // therefore leaves the breakpoint with no condition keys at all.
            m_breakpointData.Remove("Condition");
            m_breakpointData.Remove("IsTrue");
            m_breakpointData.Remove("HasChanged");

            switch (bpCondition.styleCondition)
            {
                case enum_BP_COND_STYLE.BP_COND_WHEN_TRUE:
                    m_breakpointData.Add("Condition", bpCondition.bstrCondition);
                    m_breakpointData.Add("IsTrue", true);
                    break;

                case enum_BP_COND_STYLE.BP_COND_WHEN_CHANGED:
                    m_breakpointData.Add("Condition", bpCondition.bstrCondition);
                    m_breakpointData.Add("HasChanged", true);
                    break;

                // No condition is sent as an empty Condition string with neither flag set.
                case enum_BP_COND_STYLE.BP_COND_NONE:
                    m_breakpointData.Add("Condition", string.Empty);
                    break;
            }

            // The whole dictionary is sent to the target, not just the condition, and S_FALSE
            // means Change failed.
            var changedData = new BreakpointData(m_breakpointData);
            if (m_breakpointsProxy.Change(changedData))
            {
                return Constants.S_OK;
            }
            return Constants.S_FALSE;
        }

        int IDebugBoundBreakpoint2.SetPassCount(BP_PASSCOUNT bpPassCount)
        {
            Trace.WriteLine("**IDebugBoundBreakpoint2.SetPassCount");
            // The helper overwrites IgnoreCount and IgnoreType in the shared dictionary, which is
            // then sent in full. A style the helper does not handle sends the dictionary
            // unchanged.
            DebugBPHelper.ModifyBreakPointPassCountProperties(m_breakpointData, bpPassCount);
            var changedData = new BreakpointData(m_breakpointData);
            if (m_breakpointsProxy.Change(changedData))
            {
                return Constants.S_OK;
            }
            return Constants.S_FALSE;
        }

        #endregion
    }
}
