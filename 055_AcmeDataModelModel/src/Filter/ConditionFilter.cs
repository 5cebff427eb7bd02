/*
 * Filter that nests one AcmeCondition inside another by resolving the referenced condition. If
 * that condition was not found, it logs an error naming the id and returns false.
 */
using System.Collections.Generic;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model.Filter
{
    public class ConditionFilter : IFilter
    {
        private readonly AcmeCondition _condition;
        private readonly string _conditionId;
        public ConditionFilter(AcmeCondition condition, string conditionId)
        {
            _condition = condition;
            _conditionId = conditionId;
        }

        /// <summary>
        /// Builds a new one-item list holding the attribute key that marks a condition reference.
        /// </summary>
        public static List<string> Terms
        {
            get
            {
                return new List<string>()
                {
                    "condition"
                };
            }
        }

        public bool Resolve()
        {
            Log();

            if (_condition == null)
            {
                return false;
            }
            return _condition.ResolveCondition();
        }

        private void Log()
        {
            if (_condition == null)
            {
                AcmeStatusInfoLogger.Error(string.Format("Condition \"{0}\" is missing", _conditionId));
            }
        }
    }
}
