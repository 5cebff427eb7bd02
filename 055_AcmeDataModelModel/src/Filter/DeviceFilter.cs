/*
 * Filter that compares each requested device attribute with the property of the same name on an
 * IDeviceDetails object, found through reflection. It passes only when every key names an existing
 * property whose value is non-empty and equal to the request, ignoring case. An empty dictionary
 * passes. The requested terms are logged as info after the check.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model.Filter
{
    public class DeviceFilter : IFilter
    {
        private readonly IDeviceDetails _deviceDetails;
        private readonly Dictionary<string, string> _attributeDic;

        public DeviceFilter(Dictionary<string, string> attrDictionary, IDeviceDetails deviceSummary)
        {
            _attributeDic = attrDictionary;
            _deviceDetails = deviceSummary;
        }

        /// <summary>
        /// Builds a new list on each call, holding the property names this filter is meant to be
        /// given as keys.
        /// </summary>
        public static List<string> Terms
        {
            get
            {
                return new List<string>()
                {
                    "Dname",
                    "Dfamily",
                    "DsubFamily",
                    "Dvariant",
                    "Dcore",
                    "Dvendor",
                    "Dfpu",
                    "Dmpu",
                    "Dendian",
                    "Pname"
                };
            }
        }

        public bool Resolve()
        {
            // Uses the runtime type, so properties of the concrete class are found, not only those
            // declared on the interface.
            var deviceType = _deviceDetails.GetType();
            var result = true;
            foreach (var keyValuePair in _attributeDic)
            {
                // GetProperty matches names case-sensitively here, so a key such as "dname" finds
                // nothing and fails the filter.
                var deviceDetailsField = deviceType.GetProperty(keyValuePair.Key);
                if (deviceDetailsField == null)
                {
                    result = false;
                    break;
                }
                // The cast expects a string property, and every IDeviceDetails member is a string.
                var deviceDetailsFieldValue = (string)deviceDetailsField.GetValue(_deviceDetails);
                // A null or empty device value never matches, even when the requested value is
                // also empty. A device value "ABC" matches a request of "abc".
                if (string.IsNullOrEmpty(deviceDetailsFieldValue) || !deviceDetailsFieldValue.Equals(keyValuePair.Value, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    result = false;
                    break;
                }
            }

            // Logged after the loop, so the entry appears whether or not matching stopped early.
            Log();
            return result;
        }

        private void Log()
        {
            var str = new StringBuilder();
            foreach (var keyValuePair in _attributeDic)
            {
                str.Append(string.Format("{0}:{1} ", keyValuePair.Key, keyValuePair.Value));
            }
            AcmeStatusInfoLogger.Info(string.Format("Device terms- \"{0}\"", str.ToString()));
        }
    }
}
