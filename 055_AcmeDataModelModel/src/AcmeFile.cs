/*
 * Describes one file of a component by its category, attribute, name and pack base path, with an
 * optional AcmeCondition that ResolveFile evaluates. A file without a condition resolves true and
 * skips the "Trying to resolve" info entry. In both cases exactly one success or error entry
 * follows.
 */
using System.IO;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model
{
    public class AcmeFile
    {
        public AcmeFileCategoryEnum Category { get; set; }
        public AcmeFileAttributeEnum Attribute { get; set; }
        public string Name { get; set; }
        public string PackBasePath { get; set; }
        /// <summary>
        /// Gets the absolute path
        /// </summary>
        public string OriginalFilePath
        {
            get
            {
                // Path.Combine throws when either part is null, and a rooted Name replaces
                // PackBasePath entirely.
                return Path.Combine(PackBasePath, Name);
            }
        }

        public string Src { get; set; }

        public string ConditionId { get; set; }
        
        public AcmeCondition Condition { get; set; }

        public bool ResolveFile()
        {
            var resolved = Resolve();
            Log(resolved);

            return resolved;
        }

        private bool Resolve()
        {
            if (Condition == null)
            {
                return true;
            }
            // Written only when a condition exists, so it comes before the nested condition and
            // filter log entries.
            AcmeStatusInfoLogger.Info(string.Format("Trying to resolve file \"{0}\"", Name));
            return Condition.ResolveCondition();
        }

        private void Log(bool isResolved)
        {
            if (isResolved)
            {
                AcmeStatusInfoLogger.Success(string.Format("Resolving file \"{0}\"", Name));
            }
            else
            {
                AcmeStatusInfoLogger.Error(string.Format("Resolving file \"{0}\"", Name));
            }
        }
    }
}
