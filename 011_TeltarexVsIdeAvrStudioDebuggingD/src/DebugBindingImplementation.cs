/*
 * Turns a pending Visual Studio breakpoint into a breakpoint on the target. CreateResolver picks a
 * resolver subclass from the request's location type, and the caller then fills State,
 * BreakpointID and BpRequestInfo. Resolve builds one property dictionary and hands it to the
 * target's breakpoints proxy; on success it wraps the breakpoint with a resolution in a
 * DebugBoundBreakpoint. The base class supplies the shared keys (context, access mode, ID, enable,
 * pass count, condition), and each subclass adds its own location keys and its own resolution.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// Base of the per-location-type resolvers. It fixes the order in which breakpoint properties
    /// are built and makes the call to the target, leaving only the location keys and the
    /// resolution to subclasses.
    /// </summary>
    public abstract class DebugBreakpointResolver
    {
        protected DebugBreakpointResolver(
            IDebugPendingBreakpoint2 pendingBreakpoint,
            DebugEngine engine,
            DebugTarget target)
        {
            PendingBreakpoint = pendingBreakpoint;
            Engine = engine;
            Target = target;
        }

        protected IDebugPendingBreakpoint2 PendingBreakpoint { get; set; }
        protected DebugEngine Engine { get; set; }
        protected DebugTarget Target { get; set; }

        /// <summary>
        /// State, BreakpointID and BpRequestInfo are not set by the constructor or the factory.
        /// They must be assigned before Resolve, which reads all three while building the
        /// properties.
        /// </summary>
        public enum_PENDING_BP_STATE State { get; set; }
        public string BreakpointID { get; set; }
        public BP_REQUEST_INFO BpRequestInfo { get; set; }

        /// <summary>
        /// Any location type without a case here yields null, so callers must check the result
        /// before calling Resolve on it.
        /// </summary>
        public static DebugBreakpointResolver CreateResolver(
            enum_BP_LOCATION_TYPE locationType,
            IDebugPendingBreakpoint2 pendingBreakpoint,
            DebugEngine engine,
            DebugTarget target)
        {
            DebugBreakpointResolver resolver = null;

            switch (locationType)
            {
                case enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE:
                    resolver = new LineBreakpointResolver(
                        pendingBreakpoint,
                        engine,
                        target);
                    break;
                case enum_BP_LOCATION_TYPE.BPLT_CODE_FUNC_OFFSET:
                    resolver = new FunctionBreakpointResolver(
                        pendingBreakpoint,
                        engine,
                        target);
                    break;
                case enum_BP_LOCATION_TYPE.BPLT_CODE_CONTEXT:
                    resolver = new CodeContextBreakpointResolver(
                        pendingBreakpoint,
                        engine,
                        target);
                    break;
                case enum_BP_LOCATION_TYPE.BPLT_CODE_ADDRESS:
                    resolver = new CodeAddressBreakpointResolver(
                        pendingBreakpoint,
                        engine,
                        target);
                    break;
                case enum_BP_LOCATION_TYPE.BPLT_DATA_STRING:
                    resolver = new DataBreakpointResolver(
                        pendingBreakpoint,
                        engine,
                        target);
                    break;
            }

            return resolver;
        }

        /// <summary>
        /// Adds the target process context as a one-element list, a fixed AccessMode of 4 and the
        /// breakpoint's ID. Because these go in with Dictionary.Add, calling this a second time on
        /// the same dictionary throws, since the keys already exist.
        /// </summary>
        internal void AddDefaultProperties(
            Dictionary<string, object> properties)
        {
            properties.Add("ContextIds",
                           new List<string>
                               {
                                   Target.ProcessesContextid
                               });
            properties.Add("AccessMode",
                           4);
            properties.Add("ID",
                           BreakpointID);
        }

        protected abstract void AddLocationProperties(
            Dictionary<string, object> properties);
        protected abstract DebugBreakpointResolution GetBreakpointResolution();

        protected void AddEnableProperty(
            Dictionary<string, object> properties)
        {
            DebugBPHelper.ModifyBreakPointEnableProperty(properties,
                                                         State);
        }

        protected void AddPassCountProperties(
            Dictionary<string, object> properties)
        {
            DebugBPHelper.ModifyBreakPointPassCountProperties(properties,
                                                              BpRequestInfo.
                                                                  bpPassCount);
        }

        protected void AddConditionProperties(
            Dictionary<string, object> properties)
        {
            DebugBPHelper.ModifyBreakpointConditionalProperties(properties,
                                                                BpRequestInfo
                                                                    .
                                                                    bpCondition
                );
        }

        /// <summary>
        /// Builds the full property set in a fixed order, with the location keys last.
        /// AddDefaultProperties and the subclass location methods write with Add, so a subclass
        /// must not reuse a key that is already present, or Add throws.
        /// </summary>
        protected void AddBreakpointProperties(
            Dictionary<string, object> properties)
        {
            AddDefaultProperties(properties);
            AddEnableProperty(properties);
            AddPassCountProperties(properties);
            AddConditionProperties(properties);
            AddLocationProperties(properties);
        }

        /// <summary>
        /// Returns the proxy's answer to adding one BreakpointData built from the finished
        /// dictionary. A false result makes Resolve return null.
        /// </summary>
        internal virtual bool AddBreakpointToTarget(
            Dictionary<string, object> properties)
        {
            return Target.
                BreakpointsProxy.
                Add(new BreakpointData(properties));
        }

        /// <summary>
        /// Asks for a resolution only after the target has accepted the breakpoint. The same
        /// dictionary is then kept by the bound breakpoint, together with the breakpoints proxy and
        /// the engine. Returns null when the target refuses.
        /// </summary>
        public DebugBoundBreakpoint Resolve()
        {
            var properties = new Dictionary<string, object>();
            AddBreakpointProperties(properties);

            if (AddBreakpointToTarget(properties))
            {
                DebugBreakpointResolution resolution =
                    GetBreakpointResolution();

                return new DebugBoundBreakpoint(PendingBreakpoint,
                                                resolution,
                                                Target.BreakpointsProxy,
                                                Engine,
                                                properties);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Resolver for function-plus-offset requests. Its resolution is built the same way as for a
    /// file-and-line breakpoint.
    /// </summary>
    public class FunctionBreakpointResolver : DebugBreakpointResolver
    {
        public FunctionBreakpointResolver(
            IDebugPendingBreakpoint2 pendingBreakpoint,
            DebugEngine engine,
            DebugTarget target)
            : base(pendingBreakpoint,
                   engine,
                   target)
        {
        }

        /// <summary>
        /// Adds Function, FunctionLine and FunctionColumn only when the decoder returns 0. On any
        /// other result the dictionary goes to the target with no location keys at all.
        /// </summary>
        protected override void AddLocationProperties(
            Dictionary<string, object> properties)
        {
            string functionname;
            uint line, column;
            var result1 = BpRequestInfoDecoder.GetFunctionName(BpRequestInfo,
                                                               out functionname,
                                                               out line,
                                                               out column);
            if (result1 == 0)
            {
                properties.Add("Function", functionname);
                properties.Add("FunctionLine", line);
                properties.Add("FunctionColumn", column);
            }
        }

        protected override DebugBreakpointResolution GetBreakpointResolution()
        {
            return
                BpResolutionHelper.CreateDebugBpResolutionForLine(Target,
                                                                  BpRequestInfo,
                                                                  BreakpointID);
        }
    }

    /// <summary>
    /// Resolver for file-and-line requests.
    /// </summary>
    public class LineBreakpointResolver : DebugBreakpointResolver
    {
        public LineBreakpointResolver(
            IDebugPendingBreakpoint2 pendingBreakpoint,
            DebugEngine engine,
            DebugTarget target)
            : base(pendingBreakpoint,
                   engine,
                   target)
        {
        }

        /// <summary>
        /// Adds File, Line and Column only when GetFileLine returns 0; otherwise no location keys
        /// are added.
        /// </summary>
        protected override void AddLocationProperties(
            Dictionary<string, object> properties)
        {
            string file;
            uint line;
            uint column;
            var result1 = BpRequestInfoDecoder.GetFileLine(BpRequestInfo,
                                                           out file,
                                                           out line,
                                                           out column);
            if (result1 == 0)
            {
                properties.Add("File",
                               file);
                properties.Add("Line",
                               line);
                properties.Add("Column",
                               column);
            }
        }

        /// <summary>
        /// Gives the same result as the base version: true exactly when the proxy accepts the
        /// BreakpointData built from the properties.
        /// </summary>
        internal override bool AddBreakpointToTarget(
            Dictionary<string, object> properties)
        {
            if (
                Target.
                    BreakpointsProxy.Add(
                        new BreakpointData(properties))
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the resolution from the target, the request info and this breakpoint's ID.
        /// Resolve calls it only after the target has accepted the breakpoint.
        /// </summary>
        protected override DebugBreakpointResolution GetBreakpointResolution()
        {
            return
                BpResolutionHelper.CreateDebugBpResolutionForLine(Target,
                                                                  BpRequestInfo,
                                                                  BreakpointID);
        }
    }
}
