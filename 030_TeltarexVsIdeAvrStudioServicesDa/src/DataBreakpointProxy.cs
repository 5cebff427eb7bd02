/*
 * Carries data breakpoint operations from the IDE to the current debug target's breakpoint service
 * and records each outcome on the DataBreakpointInfo as State, Message and Address. Every
 * operation first runs the prebind check, then calls the target service. On success it sets Bound
 * or BoundWithMessage; on failure it sets Error with the target's message. The target's breakpoint
 * proxy is looked up lazily and cached, refreshed on targets-changed events that have a current
 * target, and dropped by ClearCachedProxy. Without a proxy, Add falls back to every debug target,
 * while the other operations return early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    public class DataBreakpointProxy: IDataBreakpointProxy
    {
        private readonly ITargetService _targetService;
        /// <summary>
        /// Cache read through BreakpointsProxy; null until the first lookup or after
        /// ClearCachedProxy.
        /// </summary>
        private IBreakpoints _breakpointProxy;

        public DataBreakpointProxy(ITargetService targetService)
        {
            _targetService = targetService;
            // Subscribing here keeps the cache pointing at the latest target's breakpoint proxy.
            _targetService.AddTargetsChangedEventHandler( TargetsChangedEventHandler );
        }

        /// <summary>
        /// Refresh breakpoint service proxy when the targets are changed, 
        /// this will ensure to get breakpoint proxy for latest target
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void TargetsChangedEventHandler(object sender, EventArgs eventArgs)
        {
            // With no current target the old cached proxy is kept; ClearCachedProxy is what drops
            // it.
            if (null != Target)
            {
                _breakpointProxy = Target.BreakpointsProxy;
            }
        }

        /// <summary>
        /// Virtual so a subclass can replace the static prebind check.
        /// </summary>
        protected virtual bool CheckForPreBindErrorOrWarning(DataBreakpointInfo dbp, out string preBindMessage)
        {
            return DataBreakpointPreBindValidator.CheckForPreBindErrorOrWarning(dbp, out preBindMessage);
        }

        public void Add(DataBreakpointInfo dbp)
        {
            //Initializing Message to make sure it will always have final message state.
            //Empty means no message.
            dbp.Message = string.Empty;

            //Initializing it to new to make sure it will always have final State
            dbp.State = DataBreakpointState.New;

            // BreakpointsProxy is null only when there is no current target and nothing is cached.
            if (null != BreakpointsProxy)
            {
                Add(dbp, BreakpointsProxy);
            }
            else
            {
                //To provide support for simulator in project mode
                foreach (var target in _targetService.GetTargets())
                {
                    if (target is DebugTarget )
                    {
                        Add(dbp, (target as DebugTarget).BreakpointsProxy);
                    }
                }    
            }
        }

        private void Add(DataBreakpointInfo dbp, IBreakpoints  breakpointServiceProxy)
        {
            // Returning here leaves dbp in the New state set by the public Add.
            if (null == breakpointServiceProxy )
            {
                return;
            }
   
            string preBindMessage;
            if (!CheckForPreBindErrorOrWarning(dbp, out preBindMessage))
            {
                // A failed prebind check never reaches the target and marks the breakpoint both
                // Error and disabled.
                SetErrorState(dbp, preBindMessage);
                return;
            }

            IStatus status;
            // Without a current target the context id sent is an empty string.
            var dbpBuilder = new DataBreakpointPropertyBuilder( (Target  != null ) ? Target.ProcessesContextid : "");

            bool isAddSuccessful = breakpointServiceProxy.Add(
                            new BreakpointData(dbpBuilder.GetBreakpointProperties(dbp)),
                            out status);
            if ( isAddSuccessful )  
            {
                // A non-empty prebind message means the bind succeeded with a warning, so a local
                // variable gives BoundWithMessage.
                dbp.State = string.IsNullOrEmpty(preBindMessage)
                                ? DataBreakpointState.Bound
                                : DataBreakpointState.BoundWithMessage;
                dbp.Message = preBindMessage;
                // The address is read back from the target's properties for this Id after the add
                // succeeds.
                dbp.Address = GetBoundAddress(dbp);
            }
            else
            {
                SetErrorState(dbp, status.Message);
            }
        }

        public void Remove(DataBreakpointInfo dbp)
        {
            //Initializing Message to make sure it will always have final message state.
            //Empty means no message.
            dbp.Message = string.Empty;

            // Without a proxy nothing is sent and State is left as it was; only the message is
            // cleared.
            if (null == BreakpointsProxy )
            {
                return;
            }

            string preBindMessage;
            // A failing prebind check returns quietly here: State is unchanged and no Error is
            // set, unlike in Add.
            if (!CheckForPreBindErrorOrWarning(dbp, out preBindMessage))
            {
                return;
            }

            IStatus status;
            if (BreakpointsProxy.Remove(new List<string> { dbp.Id }, out status))
            {
                // A removed breakpoint goes back to New with no address, the same state a fresh
                // instance starts in.
                dbp.State = DataBreakpointState.New;
                dbp.Address = string.Empty;
                dbp.Message = string.Empty;
            }
            else
            {
                SetErrorState(dbp, status.Message);
            }
        }

        private static void SetErrorState(DataBreakpointInfo dbp,string message)
        {
            dbp.State = DataBreakpointState.Error;
            dbp.Message = message;
            //In some cases this status will be wrong
            //Example : Adding invalid Breakpoint. Through AVR studio, State will not be in Enabled by default, So we will get as Error,
            //but TCF/target state will be Enabled by default. Once we diable it, then state will be set to disabled.
            dbp.Config.Enable = false;
        }

        public void Enable(DataBreakpointInfo dbp)
        {
            // The flag is recorded in the config before any check, so it persists even with no
            // target; a later prebind failure resets it to false through SetErrorState.
            dbp.Config.Enable = true;
            if (null == BreakpointsProxy )
            {
                return;
            }

            string preBindMessage;
            if (!CheckForPreBindErrorOrWarning(dbp, out preBindMessage))
            {
                SetErrorState(dbp,preBindMessage);
                dbp.Message = preBindMessage;
                return;
            }

            IStatus status;
            if (BreakpointsProxy.Enable(new List<string> { dbp.Id }, out status))
            {
                dbp.State = string.IsNullOrEmpty(preBindMessage)
                                ? DataBreakpointState.Bound
                                : DataBreakpointState.BoundWithMessage;
                dbp.Message = preBindMessage;
                dbp.Address = GetBoundAddress(dbp);
            }
            else
            {
                SetErrorState(dbp, status.Message);
            }
        }

        public void Disable(DataBreakpointInfo dbp)
        {
            // As in Enable, the flag is set first so it holds even when there is no target.
            dbp.Config.Enable = false;
            //TO support project mode since breakpointproxy will be null if Target is null
            if (null == BreakpointsProxy )
            {
                return;
            }

            string preBindMessage;
            if (!CheckForPreBindErrorOrWarning(dbp, out preBindMessage))
            {
                return;
            }

            IStatus status;
            if (BreakpointsProxy.Disable(new List<string> { dbp.Id }, out status))
            {
                // A disabled breakpoint still counts as bound; only its Enable flag reflects the
                // change, and Address keeps its last value.
                dbp.State = string.IsNullOrEmpty(preBindMessage)
                                ? DataBreakpointState.Bound
                                : DataBreakpointState.BoundWithMessage;
                dbp.Message = preBindMessage;
            }
            else
            {
                SetErrorState(dbp, status.Message);
            }
        }

        public uint GetHitCount(string id)
        {
            uint hitCount = 0;
            // Returns 0 when the target has no properties for the id, or when they lack a HitCount
            // entry.
            IBreakpointData bpProperties = BreakpointsProxy.GetProperties(id);
            if (null != bpProperties)
            {
                Dictionary<string, object> properties = bpProperties.GetProperties();
                if (properties.ContainsKey("HitCount"))
                    hitCount = Convert.ToUInt32(properties["HitCount"]);
            }
            else
            {
                Trace.WriteLine("Could not fetch breakpoint properties for " + id);
            }
            return hitCount;
        }

        public void ChangeHitCount(string id, DataBreakpointHitCountInfo hitCountInfo , uint currentHitCount)
        {
            // The property map read from the target is edited by UpdateHitCountProperties, and the
            // same bpProperties object is then passed to Change; failures are only traced, not
            // reported to the caller.
            IBreakpointData bpProperties = BreakpointsProxy.GetProperties(id);
            if (null != bpProperties)
            {
                Dictionary<string, object> properties = bpProperties.GetProperties();
                DataBreakpointPropertyBuilder.UpdateHitCountProperties(hitCountInfo, currentHitCount, properties);
                if (!BreakpointsProxy.Change(bpProperties))
                {
                    Trace.WriteLine("Could not set hit count condition for " + id);
                }
            }
            else
            {
                Trace.WriteLine("Could not fetch breakpoint properties for " + id);
            }
        }

        public void ClearCachedProxy()
        {
            // The next BreakpointsProxy read looks the proxy up again from the current target.
            _breakpointProxy = null;
        }

        private string GetBoundAddress(DataBreakpointInfo dbp)
        {
             // The target's address is formatted invariantly, parsed back as Int64 and shown as
             // uppercase hex, so 8192 becomes 0x2000; an empty string stays empty.
             string address = BreakpointsProxy.GetProperties(dbp.Id)
                                    .GetAddress()
                                    .ToString(CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(address) ? string.Empty
                        : string.Format("0x{0:X}", Convert.ToInt64(address) );
        }

        private DebugTarget Target
        {
            get
            {
                // Not cached: each read asks the target service for the current target.
                return _targetService.GetCurrentTarget();
            }
        }

        protected virtual IBreakpoints BreakpointsProxy
        {
            get
            {
                // Caches the first non-null proxy found; while there is no target it keeps
                // returning null and retries the lookup on each read.
                return _breakpointProxy ?? (_breakpointProxy = (null != Target) ? Target.BreakpointsProxy : null);
            }
        }
    }
}
