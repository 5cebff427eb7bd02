/*
 * Reads the DWT allocation summary of the current target through the target service and turns each
 * entry into a read-only ResourceStatus. The summary is cast to a list of objects, and each
 * non-null entry to a string-keyed dictionary. Four named keys are read from each dictionary, and
 * absent or null values leave the defaults of empty strings and false. With no current target the
 * result is an empty list, while a target service that cannot be resolved throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace ObvaFen.Services.ResourcesService 
{
    public sealed class ResourcesService : IResourcesService, SResourcesService
    {
        public IEnumerable<IResourceStatus> QueryDWTResourceStatus()
        {
            var targetService = ATServiceProvider.GetService<STargetService, Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService>();

            if (targetService == null)
            {
                throw new InvalidOperationException("Unable to resolve ITargetService");
            }

            var currentTarget = targetService.GetCurrentTarget();
            var retVal = new List<IResourceStatus>();

            if (currentTarget != null)
            {
                // The summary arrives as a plain object. The casts below throw
                // InvalidCastException unless it is a List<object> whose entries are
                // Dictionary<string, object>.
                var dwtSummary = currentTarget.ResourcesProxy.QueryDWTAllocationSummary();


                foreach (var dwtRes in (List<object>)dwtSummary)
                {
                    if (dwtRes != null)
                    {
                        var dict = (Dictionary<string, object>)(dwtRes);
                        string resName = string.Empty;
                        bool used = false;
                        string consName = string.Empty;
                        string consId = string.Empty;

                        // attrValue is reused for every key, and TryGetValue resets it to null
                        // when a key is absent, so a value from an earlier key never carries into
                        // the next field.
                        object attrValue = null;
                        dict.TryGetValue("RegName", out attrValue);
                        if (attrValue != null)
                        {
                            resName = attrValue.ToString();
                        }

                        dict.TryGetValue("Used", out attrValue);
                        if (attrValue != null)
                        {
                            // Convert.ToBoolean accepts booleans, numbers (nonzero is true) and
                            // the strings "True" or "False"; any other string throws
                            // FormatException.
                            used = Convert.ToBoolean(attrValue);
                        }

                        dict.TryGetValue("ConsumerName", out attrValue);
                        if (attrValue != null)
                        {
                            consName = attrValue.ToString();
                        }

                        dict.TryGetValue("ConsumerId", out attrValue);
                        if (attrValue != null)
                        {
                            consId = attrValue.ToString();
                        }


                        // Null entries are skipped, so the result can be shorter than the summary.
                        retVal.Add(new ResourceStatus(resName, used, consName, consId));
                    }
                }

                return retVal;
            }

            return new List<IResourceStatus>();
        }
    }

    /// <summary>
    /// Values are fixed in the constructor and exposed only through getters, so an instance never
    /// changes after creation.
    /// </summary>
    internal class ResourceStatus : IResourceStatus
    {
        private string _name;
        private bool _used;
        private string _consumerName;
        private string _consumerId;

        public ResourceStatus(string name, bool used, string consumerName, string consumerId)
        {
            _name = name;
            _used = used;
            _consumerName = consumerName;
            _consumerId = consumerId;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public bool Used
        {
            get
            {
                return _used;
            }
        }

        public string ConsumerName
        {
            get
            {
                return _consumerName;
            }
        }

        public string ConsumerId
        {
            get
            {
                return _consumerId;
            }
        }
    }
}
