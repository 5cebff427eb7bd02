/*
 * Holds the element names and MSBuild namespace that GCCProjectFileParser looks up in a project
 * file. XElementExtensions qualifies each element name with Namespace, while attribute names such
 * as "Include" and "Condition" are passed unqualified.
 */
namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    /// <summary>
    /// Represents a static class containing constants used while parsing a GCC project file
    /// </summary>
    public class GCCParserConstants
    {
        /// <summary>
        /// Element lookups through GetElements and GetFirstElement use this namespace, so elements
        /// outside it are not matched.
        /// </summary>
        public const string Namespace = "http://schemas.microsoft.com/developer/msbuild/2003";
        public const string PropertyGroupElementName = "PropertyGroup";
        /// <summary>
        /// Read only from the first PropertyGroup, into DeviceName.
        /// </summary>
        public const string DeviceElementName = "avrdevice";
        public const string OutputTypeElementName = "OutputType";
        public const string ProjectVersionElementName = "ProjectVersion";
        public const string ToolchainIdElement = "ToolchainName";
        public const string ItemGroupElementName = "ItemGroup";
        public const string CompileElementName = "Compile";
        public const string LinkElementName = "Link";
        public const string NoneElementName = "None";
        public const string FolderElementName = "Folder";
        /// <summary>
        /// Read on Compile and None items only when their Condition contains "Configuration".
        /// </summary>
        public const string compilerSettingElement = "CustomCompilationSetting";
        public const string ToolchainSettingsElement = "ToolchainSettings";
        public const string AvrGccElement = "AvrGcc";
        public const string ListValuesElement = "ListValues";
        public const string ValueElement = "Value";
        public const string PrebuildElement = "PreBuildEvent";
        public const string PostbuidElement = "PostBuildEvent";
        public const string OutputPathElement = "OutputPath";
    }
}
