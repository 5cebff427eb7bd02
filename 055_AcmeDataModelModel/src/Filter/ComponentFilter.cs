/*
 * Filter that passes only when a referenced component exists and its own condition resolves,
 * handing the real work to AcmeComponent.ResolveComponent. The attribute dictionary is used only
 * to name the component in the error logged when it is missing, so an absent component always
 * yields false.
 */
using System.Collections.Generic;
using System.Text;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model.Filter
{
    public class ComponentFilter : IFilter
    {
        private readonly AcmeComponent _acmeComponent;
        private readonly Dictionary<string, string> _attribDic;

        public ComponentFilter(AcmeComponent acmeComponent, Dictionary<string, string> attribDic)
        {
            _acmeComponent = acmeComponent;
            _attribDic = attribDic;
        }

        /// <summary>
        /// Builds a new list on each call, holding the attribute keys that identify a component, so
        /// changing the result affects no other caller.
        /// </summary>
        public static List<string> Terms
        {
            get
            {
                return new List<string>()
                {
                    "Cclass",
                    "Cgroup",
                    "Csub",
                    "Cvariant",
                    "Cversion",
                    "Cvendor"
                };
            }
        }

        /// <summary>
        /// Logs before the null check, so a missing component records its error entry before false
        /// is returned.
        /// </summary>
        public bool Resolve()
        {
            Log();

            if (_acmeComponent == null)
            {
                return false;
            }
            
            return _acmeComponent.ResolveComponent();
        }

        private void Log()
        {
            if (_acmeComponent == null)
            {
                AcmeStatusInfoLogger.Error(string.Format("Component \"{0}\" is missing", GetString()));
            }
        }
        /// <summary>
        /// Joins each pair as Key:Value followed by a space, in the dictionary's enumeration order.
        /// </summary>
        private string GetString()
        {
            var strBuilder = new StringBuilder();
            foreach (var keyValuePair in _attribDic)
            {
                strBuilder.Append(string.Format("{0}:{1} ", keyValuePair.Key, keyValuePair.Value));
            }
            return strBuilder.ToString();
        }
    }
}
