/*
 * Data contracts for the pack components a project holds. IProjectComponent and its IFileInfo list
 * describe a component by class, group, version and pack, and VersionMode says how it follows pack
 * releases. PackContext and ComponentContext pair a pack name and version with a component
 * version. ComponentAttributeInfo carries the device, toolchain, output, language and software
 * model that select device components, and ComponentQuery filters components through its
 * QueryCondition list. The classes only hold values: constructors store their arguments in
 * private-setter properties without checking them, so nulls pass through.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Services.Pack
{
    /// <summary>
    /// A pack component as a project holds it.
    /// </summary>
    public interface IProjectComponent
    {
        string CClass { get; }

        string CGroup { get; }

        string CVersion { get; }

        VersionMode VersionMode { get; }

        string PackName { get; }

        string PackVersion { get; }

        string PackPath { get; }

        IEnumerable<IFileInfo> Files { get; }
    }

    /// <summary>
    /// A component found in a pack.
    /// </summary>
    public interface IComponentInfo
    {
    }

    /// <summary>
    /// A file of a component.
    /// </summary>
    public interface IFileInfo
    {
        string AbsolutePath { get; }

        string Attribute { get; }

        string Category { get; }

        string Name { get; }

        string SelectString { get; }

        string FileContentHash { get; }
    }

    /// <summary>
    /// How a component follows new pack versions.
    /// </summary>
    public enum VersionMode
    {
        Automatic,
        Latest,
        /// <summary>
        /// An alias with the same value as Latest (1), so the two compare equal and Enum.ToString
        /// may print either name; Specific, coming after it, takes 2 and Select 3.
        /// </summary>
        LastKnownReleased = Latest,
        Specific,
        Select,
        /// <summary>
        /// Alias of Specific (2), so a test for Fixed also matches Specific.
        /// </summary>
        Fixed = Specific
    }

    /// <summary>
    /// A pack name and version.
    /// </summary>
    public class PackContext
    {
        /// <summary>
        /// The properties have private setters and only this constructor sets them, so a
        /// PackContext never changes after it is built; no argument is checked.
        /// </summary>
        public PackContext(string packName, Version packVersion)
        {
            PackName = packName;
            PackVersion = packVersion;
        }

        public string PackName { get; private set; }

        public Version PackVersion { get; private set; }
    }

    /// <summary>
    /// A component version within a pack version.
    /// </summary>
    public class ComponentContext
    {
        /// <summary>
        /// Keeps the PackContext reference it is given, so several component contexts can share one
        /// pack context.
        /// </summary>
        public ComponentContext(PackContext packContext, Version componentVersion)
        {
            PackContext = packContext;
            ComponentVersion = componentVersion;
        }

        public PackContext PackContext { get; private set; }

        public Version ComponentVersion { get; private set; }
    }

    /// <summary>
    /// What selects the device components of a project.
    /// </summary>
    public class ComponentAttributeInfo
    {
        public ComponentAttributeInfo(string deviceName, string toolchainType, BuildOutputArtifactType outputArtifactType, Language languageType, string softwareModel)
        {
            DeviceName = deviceName;
            ToolchainType = toolchainType;
            OutputArtifactType = outputArtifactType;
            LanguageType = languageType;
            SoftwareModel = softwareModel;
        }

        public string DeviceName { get; private set; }

        public string ToolchainType { get; private set; }

        public BuildOutputArtifactType OutputArtifactType { get; private set; }

        public Language LanguageType { get; private set; }

        public string SoftwareModel { get; private set; }
    }

    /// <summary>
    /// A query for components: every condition must match.
    /// </summary>
    public class ComponentQuery
    {
        public IEnumerable<QueryCondition> Conditions { get; set; }
    }

    public class QueryCondition
    {
        public QueryConditionType ConditionType { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// No explicit values: in declaration order ComponentClassAttr is 0 and DeviceOrVariant is 27,
    /// so inserting a member in the middle renumbers every member after it.
    /// </summary>
    public enum QueryConditionType
    {
        ComponentClassAttr,
        ComponentGroupAttr,
        ComponentSubGroupAttr,
        ComponentNameAttr,
        ComponentLocalAttr,
        ComponentVersionAttr,
        PackNameAttr,
        PackVersionAttr,
        FamilyAttr,
        SubFamilyAttr,
        DeviceAttr,
        VendorAttr,
        MemoriesAttr,
        FlashAttr,
        FlashStartAttr,
        FlashSizeAttr,
        RamAttr,
        RamStartAttr,
        RamSizeAttr,
        EepromAttr,
        EepromStartAttr,
        EepromSizeAttr,
        ComponentConditionAttr,
        Vendor,
        Class,
        Group,
        Flavor,
        DeviceOrVariant
    }

    public class ComponentNotFoundException : Exception
    {
        /// <summary>
        /// Has only a message constructor, so it carries no inner exception.
        /// </summary>
        public ComponentNotFoundException(string message)
            : base(message)
        {
        }
    }
}
