/*
 * Describes one pack component by its Cvendor, Cclass, Cgroup, Csub, Cversion and Cvariant
 * attributes, along with its files, pack base path and an optional AcmeCondition. ResolveComponent
 * evaluates that condition and treats a missing condition as satisfied. It then logs success or
 * error through AcmeStatusInfoLogger, using the label built by ToString. ComponentFilter calls
 * ResolveComponent, so one component's condition can depend on whether other components resolve.
 */
using System.Collections.Generic;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model
{
    public class AcmeComponent
    {
        /// <summary>
        /// Files starts as an empty list so callers can add to it at once, while SubComponents is
        /// not set here and stays null until assigned.
        /// </summary>
        public AcmeComponent()
        {
            Files = new List<AcmeFile>();
        }
        public bool IsInstalled { get; set; }
        public string Cvendor { get; set; }
        public string Cclass { get; set; }
        public string Cgroup { get; set; }
        public string Csub { get; set; }
        public string Cversion { get; set; }
        public string Cvariant { get; set; }
        public string DownLoadLink { get; set; }
        public string Description { get; set; }

        public List<AcmeComponent> SubComponents { get; set; }

        public List<AcmeFile> Files { get; set; }

        public string RteComponentsDotH { get; set; }
        public string PackBasePath { get; set; }

        public string Condition { get; set; }

        public AcmeCondition AcmeCondition { get; set; }

        /// <summary>
        /// Builds a label from only the non-empty attributes, each written as Key:value plus a
        /// space, in the order class, group, sub, version, vendor, variant. For example, Cclass "A"
        /// and Cversion "1.0" give "Cclass:A Cversion:1.0 ". When every attribute is empty the
        /// result is an empty string.
        /// </summary>
        public override string ToString()
        {
            var str = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(Cclass))
            {
                str.Append(string.Format("Cclass:{0} ", Cclass));
            }
            if (!string.IsNullOrEmpty(Cgroup))
            {
                str.Append(string.Format("Cgroup:{0} ", Cgroup));
            }
            if (!string.IsNullOrEmpty(Csub))
            {
                str.Append(string.Format("Csub:{0} ", Csub));
            }
            if (!string.IsNullOrEmpty(Cversion))
            {
                str.Append(string.Format("Cversion:{0} ", Cversion));
            }
            if (!string.IsNullOrEmpty(Cvendor))
            {
                str.Append(string.Format("Cvendor:{0} ", Cvendor));
            }
            if (!string.IsNullOrEmpty(Cvariant))
            {
                str.Append(string.Format("Cvariant:{0} ", Cvariant));
            }
            return str.ToString();
        }

        /// <summary>
        /// Resolves first and then logs, so each call writes exactly one success or error entry
        /// before returning the same result.
        /// </summary>
        public bool ResolveComponent()
        {
            var resolved = Resolve();
            Log(resolved);
            return resolved;
        }

        private bool Resolve()
        {
            // A component with no condition attached always resolves true and never touches the
            // filters.
            if (AcmeCondition == null)
            {
                return true;
            }

            return AcmeCondition.ResolveCondition();
        }

        private void Log(bool isResolved)
        {
            var str = string.Format("Resolving component \"{0}\"", ToString());
            if (isResolved)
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
