using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    /// <summary>
    /// The data breakpoints of the solution. A configuration is checked by the validator of its type
    /// and bound on the debug target through the proxy: when it is added and when a launch binds all.
    /// </summary>
    public class DataBreakpointService : IDataBreakpointService, SDataBreakpointService
    {
        private readonly IDataBreakpointProxy _proxy;
        private readonly List<DataBreakpointInfo> _breakpoints = new List<DataBreakpointInfo>();

        public DataBreakpointService(IDataBreakpointProxy proxy)
        {
            _proxy = proxy;
        }

        public IEnumerable<IDataBreakpoint> DataBreakpoints
        {
            get { return _breakpoints.ToList(); }
        }

        /// <summary>
        /// An invalid configuration throws with the validator's message, which the callers show.
        /// </summary>
        public void AddBreakpoint(DataBreakpointConfig config)
        {
            string errorMessage;
            if (!DataBreakpointConfigValidator.GetValidator(config).Validate(out errorMessage))
            {
                throw new ArgumentException(errorMessage);
            }
            Add(new DataBreakpointInfo(config));
        }

        public void AddBreakpoint(string location, DataBreakpointAccessMode accessMode)
        {
            AddBreakpoint(new DataBreakpointConfig { Enable = true, ConfigType = DataBreakpointConfigSelector.GetConfigType(), Location = location, AccessMode = accessMode });
        }

        public void AddSimulatorBreakpoint(string location, DataBreakpointAccessMode accessMode, uint byteCount)
        {
            var dbp = new DataBreakpointInfo(location, byteCount, accessMode, true);
            dbp.Config.ConfigType = DataBreakpointConfigType.Simulator;
            Add(dbp);
        }

        private void Add(DataBreakpointInfo dbp)
        {
            _breakpoints.Add(dbp);
            _proxy.Add(dbp);
        }

        public IDataBreakpoint GetDataBreakpoint(string id)
        {
            return Find(id);
        }

        private DataBreakpointInfo Find(string id)
        {
            return _breakpoints.FirstOrDefault(dbp => dbp.Id == id);
        }

        public void Enable(string id)
        {
            _proxy.Enable(Find(id));
        }

        public void Disable(string id)
        {
            _proxy.Disable(Find(id));
        }

        public void Remove(string id)
        {
            DataBreakpointInfo dbp = Find(id);
            _proxy.Remove(dbp);
            _breakpoints.Remove(dbp);
        }

        public void RemoveAll()
        {
            foreach (DataBreakpointInfo dbp in _breakpoints.ToList())
            {
                Remove(dbp.Id);
            }
        }

        public void ChangeHitCountCondition(string id, DataBreakpointHitCountInfo hitCountInfo, uint currentHitCount)
        {
            DataBreakpointInfo dbp = Find(id);
            dbp.Config.HitCountInfo = hitCountInfo;
            dbp.CurrentHitCount = currentHitCount;
            if (IsBound(dbp))
            {
                _proxy.ChangeHitCount(id, hitCountInfo, currentHitCount);
            }
        }

        public void ChangeWhenHitInformation(string id, DataBreakpointTriggerInfo triggerInfo)
        {
            Find(id).Config.TriggerInfo = triggerInfo;
        }

        /// <summary>
        /// The hit counts of the bound breakpoints, as the target counts them.
        /// </summary>
        public void RefreshDataBreakpoints()
        {
            foreach (DataBreakpointInfo dbp in _breakpoints.Where(IsBound))
            {
                dbp.CurrentHitCount = _proxy.GetHitCount(dbp.Id);
            }
        }

        /// <summary>
        /// Binds every breakpoint on the target of a new launch.
        /// </summary>
        public void BindAll()
        {
            _proxy.ClearCachedProxy();
            foreach (DataBreakpointInfo dbp in _breakpoints)
            {
                _proxy.Add(dbp);
            }
        }

        /// <summary>
        /// The session has ended: the breakpoints are kept, bound nowhere.
        /// </summary>
        public void UnbindAll()
        {
            _proxy.ClearCachedProxy();
            foreach (DataBreakpointInfo dbp in _breakpoints)
            {
                dbp.State = DataBreakpointState.New;
                dbp.Address = string.Empty;
            }
        }

        private static bool IsBound(DataBreakpointInfo dbp)
        {
            return dbp.State == DataBreakpointState.Bound || dbp.State == DataBreakpointState.BoundWithMessage;
        }
    }
}
