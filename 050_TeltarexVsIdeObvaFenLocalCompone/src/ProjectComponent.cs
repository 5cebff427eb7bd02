/*
 * Describes a pack component as stored with a project: its seven C attributes, pack details,
 * files, dependencies and status. Identity rests only on CApiVersion, CBundle, CClass, CGroup,
 * CSub, CVariant and CVendor. Equals, GetHashCode, MatchesWith and GetComponentQuery all use this
 * same set, so sets, filters and repository queries agree on which component is meant. After
 * construction, only the dependents, project presence and version mode can change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObvaFen.Services.Pack;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    /// <summary>
    /// IsReference makes the serializer write a shared instance once and refer to it elsewhere, so
    /// a dependency under two parents stays one object when read back. KnownType lets the
    /// serializer handle FileInfo and ProjectComponent held behind interface-typed members.
    /// </summary>
    [DataContract(IsReference = true, Namespace = "TeltarexPackComponentManagement" )]
    [KnownType(typeof(FileInfo))]
    [KnownType(typeof(ProjectComponent))]
    public class ProjectComponent : IEquatable<ProjectComponent>, IProjectComponent, IComponentInfo
    {
        /// <summary>
        /// Only the seven C attributes, CVersion, description, pack name and pack version are
        /// required. The rest default to null, ePackFound, not present and Automatic version mode.
        /// </summary>
        public ProjectComponent(string cApiVersion,
            string cBundle,
            string cClass,
            string cGroup,
            string cSub,
            string cVariant,
            string cVendor,
            string cVersion,
            string description,
            string packName,
            string packVersion,
            string referenceConditionId = null,
            string packPath = null,
            IEnumerable<ProjectComponent> dependentComponents = null,
            IEnumerable<IFileInfo> files = null,
            IEnumerable<string> rteComponents = null,
            ResolutionStatus status = ResolutionStatus.ePackFound,
            bool presentInProject = false,
            string defaultRepoPath = null,
            VersionMode versionMode = VersionMode.Automatic,
            bool isComponentInAtProject = false)
        {
            VersionMode = versionMode;
            CApiVersion = cApiVersion;
            CBundle = cBundle;
            CClass = cClass;
            CGroup = cGroup;
            CSub = cSub;
            CVariant = cVariant;
            CVendor = cVendor;
            CVersion = cVersion;
            // A ProjectComponent sequence is stored as IEnumerable<IComponentInfo> through
            // interface covariance.
            DependentComponents = dependentComponents;
            Description = description;
            Files = files;
            PackPath = packPath;
            PackName = packName;
            PackVersion = packVersion;
            ReferenceConditionId = referenceConditionId;
            RteComponents = rteComponents;
            Status = status;
            PresentInProject = presentInProject;
            DefaultRepoPath = defaultRepoPath;
            IsComponentInAtProject = isComponentInAtProject;
        }

        [DataMember]
        public string CApiVersion { get; private set; }

        [DataMember]
        public string CBundle { get; private set; }

        [DataMember]
        public string CClass { get; private set; }

        [DataMember]
        public string CGroup { get; private set; }

        [DataMember]
        public string CSub { get; private set; }

        [DataMember]
        public string CVariant { get; private set; }

        [DataMember]
        public string CVendor { get; private set; }

        [DataMember]
        public string CVersion { get; private set; }

        [DataMember]
        public string Description { get; private set; }
        
        [DataMember]
        public VersionMode VersionMode { get; private set; }

        [DataMember]
        public string PackName { get; private set; }

        [DataMember]
        public string PackVersion { get; private set; }

        [DataMember]
        public string PackPath { get; private set; }

        [DataMember]
        public IEnumerable<IComponentInfo> DependentComponents { get; private set; }

        [DataMember]
        public IEnumerable<IFileInfo> Files { get; private set; }

        [DataMember]
        public string ReferenceConditionId { get; private set; }

        [DataMember]
        public IEnumerable<string> RteComponents { get; private set; }

        [DataMember]
        public ResolutionStatus Status { get; private set; }

        [DataMember]
        public bool PresentInProject { get; private set; }

        [DataMember]
        public string DefaultRepoPath { get; private set; }

        /// <summary>
        /// Order 2 places this member after the unordered members in the serialized form.
        /// </summary>
        [DataMember(Order = 2)]
        public bool IsComponentInAtProject { get; private set; }

        /// <summary>
        /// The serializer does not run the constructor, so this hook sets the value before members
        /// are read. Stored data lacking this member therefore comes back with
        /// IsComponentInAtProject true instead of false.
        /// </summary>
        [OnDeserializing]
        void SetDefaultValuesWhileDeSerializing(StreamingContext c)
        {
            IsComponentInAtProject = true;
        }

        /// <summary>
        /// Lets the composer attach dependents after this component has been registered, which a
        /// list passed at construction cannot do for shared or circular links.
        /// </summary>
        public void PlugDependentComponents(IEnumerable<ProjectComponent> components)
        {
            DependentComponents = components;
        }

        public void ChangeProjectPresence(bool presentInProject)
        {
            PresentInProject = presentInProject;
        }

        public void ChangeVersionMode(VersionMode versionMode)
        {
            VersionMode = versionMode;
        }

        public bool Equals(ProjectComponent other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // CVersion, pack details, files, status and flags are ignored: two components that
            // differ only in CVersion, say 1.0 and 2.0, are equal.
            return string.Equals(CApiVersion, other.CApiVersion) &&
                   string.Equals(CBundle, other.CBundle) &&
                   string.Equals(CClass, other.CClass) &&
                   string.Equals(CGroup, other.CGroup) &&
                   string.Equals(CSub, other.CSub) &&
                   string.Equals(CVariant, other.CVariant) &&
                   string.Equals(CVendor, other.CVendor);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The runtime types must match exactly, so an instance of a derived type is never
            // equal to a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ProjectComponent)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same seven fields as Equals, so equal components hash alike. A null field
            // contributes 0, and unchecked keeps the multiply by 397 wrapping on overflow even in
            // a checked build.
            unchecked
            {
                var hashCode = (CApiVersion != null ? CApiVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CBundle != null ? CBundle.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CClass != null ? CClass.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CGroup != null ? CGroup.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CSub != null ? CSub.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CVariant != null ? CVariant.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CVendor != null ? CVendor.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(ProjectComponent left, ProjectComponent right)
        {
            // object.Equals handles null on either side before calling the override, so null ==
            // null is true and null == component is false.
            return Equals(left, right);
        }

        public static bool operator !=(ProjectComponent left, ProjectComponent right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Compares the same seven fields as Equals against a filter, so a lookup can match without
        /// building a ProjectComponent.
        /// </summary>
        public bool MatchesWith(ProjectComponentFilter projectComponentFilterArgs)
        {
            return string.Equals(CApiVersion, projectComponentFilterArgs.CApiVersion) &&
                   string.Equals(CBundle, projectComponentFilterArgs.CBundle) &&
                   string.Equals(CClass, projectComponentFilterArgs.CClass) &&
                   string.Equals(CGroup, projectComponentFilterArgs.CGroup) &&
                   string.Equals(CSub, projectComponentFilterArgs.CSub) &&
                   string.Equals(CVariant, projectComponentFilterArgs.CVariant) &&
                   string.Equals(CVendor, projectComponentFilterArgs.CVendor);
        }


        /// <summary>
        /// Binds only the seven identity attributes; ProjectComponentHandler adds toolchain, device
        /// and binary type before a repository lookup.
        /// </summary>
        public ComponentQuery GetComponentQuery()
        {
            var componentQuery = new ComponentQuery();
            componentQuery.Bind(QueryAttribute.eCApiVersion, CApiVersion);
            componentQuery.Bind(QueryAttribute.eCBundle, CBundle);
            componentQuery.Bind(QueryAttribute.eCClass, CClass);
            componentQuery.Bind(QueryAttribute.eCGroup, CGroup);
            componentQuery.Bind(QueryAttribute.eCSub, CSub);
            componentQuery.Bind(QueryAttribute.eCVariant, CVariant);
            componentQuery.Bind(QueryAttribute.eCVendor, CVendor);
            return componentQuery;
        }
    }
}
