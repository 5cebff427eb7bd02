// The pack reader's types as its callers use them: devices, memories, components, files and packs.
using System.Collections.Generic;

namespace TeltarexPackManagerWrapper
{
    /// <summary>
    /// Declares the status enums and the data the pack reader hands out. Files, components,
    /// processors and books are read-only interfaces, while memories, properties, prerequisites,
    /// tools, device description paths and project kinds are plain string-valued classes, alongside
    /// packs and their releases. Three provider interfaces split the work into device lookup,
    /// component resolution by ComponentQuery and PackContextList, and repository and installation
    /// management. PackComponent and PackFile implement IComponent and IFile; a resolved component
    /// starts as ePackFound and becomes eMultiplePacksFound when its matches come from more than
    /// one pack.
    /// </summary>
    public enum ResolutionStatus
    {
        eNotFound,
        ePackFound,
        eMultiplePacksFound
    }

    public enum PackUpdateStatus
    {
        NO_UPDATE,
        UPDATE_AVAILABE,
        NEW_PACK
    }

    public enum InstallationStatus
    {
        NOT_INSTALLED,
        ALREADY_INSTALLED,
        OLDVERSIONNOT_INSTALLED
    }

    public enum PackProperties
    {
        RepositoryLocation,
        PackIndexUrl
    }

    public interface IFile
    {
        /// <summary>
        /// In PackFile every member except AbsolutePath is the raw attribute of the file entry,
        /// null when absent; AbsolutePath joins Name to the pack's folder.
        /// </summary>
        string AbsolutePath { get; }
        string Attribute { get; }
        string Category { get; }
        string Condition { get; }
        string FileVersion { get; }
        string Name { get; }
        string Select { get; }
        string Src { get; }
    }

    public interface IComponent
    {
        string CApiVersion { get; }
        string CBundle { get; }
        string CClass { get; }
        string CGroup { get; }
        string CSub { get; }
        string CVariant { get; }
        string CVendor { get; }
        string CVersion { get; }
        string Description { get; }
        string PackName { get; }
        string PackVersion { get; }
        /// <summary>
        /// The id of the condition the component depends on; it takes part in selecting the
        /// component, decides which Files are listed and yields the DependentComponents.
        /// </summary>
        string ReferenceConditionID { get; }
        /// <summary>The pack description file.</summary>
        string PaackPath { get; }
        /// <summary>
        /// PackComponent resolves these anew on each read and leaves out requirements that resolve
        /// to no component.
        /// </summary>
        IEnumerable<IComponent> DependentComponents { get; }
        IEnumerable<IFile> Files { get; }
        /// <summary>
        /// In PackComponent, the non-empty trimmed lines of the component's RTE_Components_h text,
        /// or none.
        /// </summary>
        IEnumerable<string> RTEComponents { get; }
        /// <summary>
        /// In PackComponent this is ePackFound unless Resolve found its matches in several packs.
        /// </summary>
        ResolutionStatus Status { get; }
        bool IsComponentInAtProject { get; }
    }

    public interface IProcessor
    {
        string ProcessorName { get; }
        string Vendor { get; }
        string Core { get; }
        string Endian { get; }
        string FPU { get; }
        string MPU { get; }
        string TZ { get; }
        string DSP { get; }
        string Clock { get; }
    }

    public interface IBook
    {
        string Name { get; }
        string Title { get; }
    }

    /// <summary>
    /// A memory segment of a device description; Start, Size and MirrorMask are hexadecimal.
    /// </summary>
    public class AtMemory
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Start { get; set; }
        public string Size { get; set; }
        public string MirrorMask { get; set; }
        public string External { get; set; }

        /// <summary>
        /// Start and Size are hexadecimal text compared as text, so "0x100" and "0x0100" differ.
        /// Equality takes Name, Type, Start and Size only, so two segments differing only in
        /// MirrorMask or External are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as AtMemory;
            return other != null && Name == other.Name && Type == other.Type && Start == other.Start && Size == other.Size;
        }

        public override int GetHashCode()
        {
            // Joined with '|' to hash the same four fields that Equals compares.
            return (Name + "|" + Type + "|" + Start + "|" + Size).GetHashCode();
        }
    }

    public class AtProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class AtPrerequisite
    {
        public string Component { get; set; }
        public string Context { get; set; }
        public string MsiGuid { get; set; }
        public string VsixGuid { get; set; }
        public string PackName { get; set; }
        public string ProcessorName { get; set; }
        public string Tcompiler { get; set; }
        public string Version { get; set; }
    }

    public class AtTool
    {
        public string Id { get; set; }
    }

    public class AtAtdf
    {
        /// <summary>The absolute path of the device description.</summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// A component that a device's project of one kind takes: its identity attributes.
    /// </summary>
    public class AtComponentAttribute
    {
        public string CVendor { get; set; }
        public string CClass { get; set; }
        public string CGroup { get; set; }
        public string CSub { get; set; }
        public string CVariant { get; set; }
        public string CVersion { get; set; }
    }

    public class AtProject
    {
        public string Name { get; set; }
        /// <summary>
        /// PackComponent.IsComponentInAtProject flattens ComponentList over all projects of a
        /// device, so that code reads it as non-null.
        /// </summary>
        public IEnumerable<AtComponentAttribute> ComponentList { get; set; }
    }

    public interface IDevice
    {
        string Name { get; }
        string FamilyName { get; }
        string SubFamilyName { get; }
        /// <summary>The pack description file.</summary>
        string PackPath { get; }
        IEnumerable<AtMemory> GetAtMemoryList();
        IEnumerable<AtProperty> GetAtPropertyList();
        IEnumerable<AtPrerequisite> GetAtPrerequisiteList();
        /// <summary>
        /// The first processor's Core is what a condition's Dcore attribute is matched against.
        /// </summary>
        IEnumerable<IProcessor> GetProccessorList();
        IEnumerable<IBook> GetBookList();
        IEnumerable<AtTool> GetAtToolList();
        IEnumerable<AtAtdf> GetAtdfList();
        IEnumerable<AtProject> GetAtProjectList();
    }

    public class PackVersion
    {
        public string VersionStr { get; set; }
    }

    public class ReleaseDetails
    {
        public PackVersion Version { get; set; }
    }

    public class PackRelease
    {
        public ReleaseDetails ReleaseDetails { get; set; }
        public InstallationStatus InstallStatus { get; set; }
    }

    public interface IPack
    {
        string PackName { get; }
        string LatestVersionOnWeb { get; }
        PackUpdateStatus UpdateStatus { get; }
        IEnumerable<PackRelease> getReleases();
    }

    public class PackSummaryInfo
    {
        public string PackName { get; set; }
        public string Vendor { get; set; }
        public string Version { get; set; }
    }

    public interface IPackDeviceProvider
    {
        IEnumerable<IPack> getListOfPacks(string deviceName);
        IDevice getDeviceFromFixedPackVersion(string deviceName, string packName, string packVersion);
        IDevice getDeviceFromLatestPackVersion(string deviceName);
        IEnumerable<IDevice> getDeviceList(string packName, string packVersion, string vendor);
        IEnumerable<IDevice> getDeviceListFromFixedPackVersion(string packName, string packVersion);
        IEnumerable<IDevice> getDeviceListFromLatestPackVersion();
    }

    public interface IComponentServiceProvider
    {
        bool HasAllComponentsResolved(IComponent component);
        IEnumerable<IFile> GetFilesIncludingDependentComponents(IComponent component);
        IEnumerable<string> GetErrors(IComponent component);
        IEnumerable<IComponent> GetComponentsFromAllPackVersions(ComponentQuery queryAttribute);
        /// <summary>
        /// PackContextList pins packs by name; its lookup ignores case and takes the first entry
        /// for a name.
        /// </summary>
        IEnumerable<IComponent> GetComponentsFromFixedPackVersions(ComponentQuery queryAttribute, PackContextList packContextList);
        IEnumerable<IComponent> GetComponentsFromLatestPackVersions(ComponentQuery queryAttribute);
        IComponent ResolveComponentFromFixedPackVersions(ComponentQuery queryAttribute, PackContextList versioncontext);
        IComponent ResolveComponentFromLatestPackVersions(ComponentQuery queryAttribute);
    }

    public interface IPackRepoProvider
    {
        void AddRepositoryLocation(string location);
        void RemoveRepositoryLocation(string location);
        IList<string> GetRepositoryLocations();
        void ClearRepositoryLocationList();
        void ResetCache();
        IEnumerable<IPack> getInstalledPacks();
        /// <summary>
        /// logfilepaths is passed by ref, so an implementation can hand back a different list
        /// object.
        /// </summary>
        void installPack(IList<string> packfilepaths, ref IList<string> logfilepaths, string repolocation);
        void uninstallPack(IList<string> pdscfilepaths, ref IList<string> logfilepaths);
        string getDefaultRepositoryLocation();
        PackSummaryInfo PeekPackInfoFromPackFile(string packfilepath);
        /// <summary>
        /// lastUpdatedDate is an out parameter, so it carries a value back on every normal return.
        /// </summary>
        IEnumerable<IPack> GetPackUpdatesFromRemote(bool checkForUpdates, out string lastUpdatedDate);
        string GetAtPackProperties(PackProperties reqProp);
        IPack GetPack(string packname);
    }
}
