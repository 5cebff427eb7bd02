/*
 * Gathers the top-level data of one loaded pack: the zip and unzipped paths, name, description,
 * vendor and device name. It also holds the components, conditions and files read from that pack.
 * The three lists are created once and have no setters, so callers fill them in place.
 * ResetInstance empties the lists for reuse and keeps the same list objects. Equality depends only
 * on DeviceName.
 */
using System.Collections.Generic;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model
{
    /// <summary>
    /// Contains the top-level information about the pack that is required by ACME to generate the code.
    /// </summary>
    public class CmsisPackInfo
    {
        /// <summary>
        /// Both paths start as empty strings rather than null, so reading them before they are
        /// assigned yields string.Empty.
        /// </summary>
        private string _cmisPackZipFilePath = string.Empty;
        private string _cmsisPackUnZippedFilePath = string.Empty;

        public string CmisPackZipFilePath
        {
            get
            {
                return _cmisPackZipFilePath;
            }
            set
            {
                _cmisPackZipFilePath = value;
            }
        }

        public string CmsisPackUnZippedFilePath
        {
            get
            {
                return _cmsisPackUnZippedFilePath;
            }
            set
            {
                _cmsisPackUnZippedFilePath = value;
            }
        }

        /// <summary>
        /// Initial values returned by the properties until a caller assigns others.
        /// </summary>
        private string _deviceName = "atsamd20j18";
        private string _description = "Description...";
        private string _vendor = "Teltarex:3...";
        private string _name = "TeltarexStartProject";

        /// <summary>
        /// These lists are readonly and never replaced, so references taken from Components,
        /// Conditions and Files stay valid across ResetInstance.
        /// </summary>
        private readonly List<AcmeComponent> _components = new List<AcmeComponent>();
        private readonly List<AcmeCondition> _acmeConditions = new List<AcmeCondition>();
        private readonly List<AcmeFile> _files = new List<AcmeFile>();

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Vendor
        {
            get { return _vendor; }
            set { _vendor = value; }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        public List<AcmeComponent> Components
        {
            get { return _components; }
        }

        public List<AcmeCondition> Conditions
        {
            get { return _acmeConditions; }
        }

        public List<AcmeFile> Files
        {
            get { return _files; }
        }

        /// <summary>
        /// Empties the three lists but leaves the paths, name, description, vendor and device name
        /// unchanged.
        /// </summary>
        public void ResetInstance()
        {
            Components.Clear();
            Files.Clear();
            Conditions.Clear();
        }

        /// <summary>
        /// Two instances are equal when their DeviceName strings match ordinally and
        /// case-sensitively, and every other field and list is ignored. A null DeviceName on this
        /// instance throws a NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            var inst = obj as CmsisPackInfo;
            if (inst == null)
            {
                return false;
            }

            if (DeviceName.Equals(inst.DeviceName))
            {
                return true;
            }
            return false;
        }
    }
}
