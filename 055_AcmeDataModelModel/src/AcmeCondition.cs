using System.Collections.Generic;
using System.Linq;
using Acme.DataModel.Model.Filter;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model
{
    /// <summary>
    /// A pack condition made of require, deny and accept filters. The three lists start empty, so a
    /// new condition resolves to true.
    /// </summary>
    public class AcmeCondition
    {
        private readonly string _conditionId;
        public AcmeCondition(string conditionId)
        {
            _conditionId = conditionId;
            RequireFilters = new List<IFilter>();
            AcceptFilters = new List<IFilter>();
            DenyFilters = new List<IFilter>();
        }

        public string ConditionId
        {
            get { return _conditionId; }
        }

        public string Description { get; set; }

        public IList<IFilter> RequireFilters { get; set; }

        public IList<IFilter> AcceptFilters { get; set; }

        public IList<IFilter> DenyFilters { get; set; }

        public bool ResolveCondition()
        {
            var resolved = Resolve();
            Log(resolved);
            return resolved;
        }

        /// <summary>
        /// Every require filter must pass and no deny filter may pass. Then at least one accept
        /// filter must pass, unless the accept list is empty. For example, require [true], deny
        /// [false], accept [false, true] gives true.
        /// </summary>
        private bool Resolve()
        {
            var acceptFilterPassed = true;
            // If any of require filters are not resolved, then treat the condition as false.
            if (RequireFilters.Any(requireFilter => !requireFilter.Resolve()))
            {
                return false;
            }

            // If any of the denied filters are satisfied, then treat the condition as false
            if (DenyFilters.Any(denyFilter => denyFilter.Resolve()))
            {
                return false;
            }

            // If any of the accept filters are satisfied, then treat the condition as true else false. 
            foreach (var acceptFilter in AcceptFilters)
            {
                // Only a non-empty accept list can make the result false. Evaluation stops at the
                // first accept filter that passes.
                acceptFilterPassed = false;
                if (acceptFilter.Resolve())
                {
                    return true;
                }
            }
            return acceptFilterPassed;
        }

        private void Log(bool resolved)
        {
            var str = string.Format("Resolving condition \"{0}\"", _conditionId);
            if (resolved)
            {
                AcmeStatusInfoLogger.Success(str);
            }
            else
            {
                AcmeStatusInfoLogger.Error(str);
            }
        }
    }
}
