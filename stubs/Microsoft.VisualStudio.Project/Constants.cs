// Stand-in for the managed project framework (outside code, not served by any registry):
// command status flags, menu ids, project-file names and small enums.
using System;
using Microsoft.VisualStudio.Shell;

namespace Microsoft.VisualStudio.Project
{
    [Flags]
    public enum QueryStatusResult
    {
        NOTSUPPORTED = 0,
        SUPPORTED = 1,
        ENABLED = 2,
        LATCHED = 4,
        NINCHED = 8,
        INVISIBLE = 16
    }

    public enum CommandOrigin
    {
        UiHierarchy,
        OleCommandTarget
    }

    [Flags]
    public enum PropPageStatus
    {
        Dirty = 0x1,
        Validate = 0x2,
        Clean = 0x4
    }

    public enum WindowFrameShowAction
    {
        DontShow,
        Show,
        ShowNoActivate,
        Hide
    }

    public static class VsMenus
    {
        public static readonly Guid guidStandardCommandSet97 = VSConstants.GUID_VSStandardCommandSet97;
        public static readonly Guid guidStandardCommandSet2K = VSConstants.VSStd2K;
        public static readonly Guid guidVsUIHierarchyWindowCmds = new Guid("60481700-078B-11D1-AAF8-00A0C9055A90");
        public static readonly Guid guidSHLMainMenu = new Guid("d309f791-903f-11d0-9efc-00a0c911004f");
        public const int IDM_VS_CTXT_PROJNODE = 0x0402;
        public const int IDM_VS_CTXT_FOLDERNODE = 0x0431;
        public const int IDM_VS_CTXT_ITEMNODE = 0x0430;
        public const int IDM_VS_CTXT_REFERENCEROOT = 0x0450;
        public const int IDM_VS_CTXT_REFERENCE = 0x0451;
        public const int IDM_VS_CTXT_NOCOMMANDS = 0x041A;
    }

    public static class ProjectFileConstants
    {
        public const string Include = "Include";
        public const string Name = "Name";
        public const string Compile = "Compile";
        public const string None = "None";
        public const string Content = "Content";
        public const string Folder = "Folder";
        public const string Link = "Link";
        public const string SubType = "SubType";
        public const string DependentUpon = "DependentUpon";
        public const string Project = "Project";
        public const string Private = "Private";
        public const string ProjectReference = "ProjectReference";
        public const string Reference = "Reference";
        public const string COMReference = "COMReference";
        public const string OutputType = "OutputType";
        public const string OutputDirectory = "OutputDirectory";
        public const string MSBuildProjectDirectory = "MSBuildProjectDirectory";
        public const string Language = "Language";
        public const string ToolchainName = "ToolchainName";
        public const string ToolchainFlavour = "ToolchainFlavour";
        public const string Configuration = "Configuration";
        public const string Platform = "Platform";
        public const string ProjectGuid = "ProjectGuid";
        public const string AssemblyName = "AssemblyName";
        public const string RootNamespace = "RootNamespace";
    }

    /// <summary>Message texts of the framework.</summary>
    public static class SR
    {
        public const string ParameterCannotBeNullOrEmpty = "ParameterCannotBeNullOrEmpty";
        public const string ErrorInvalidFileName = "ErrorInvalidFileName";

        public static string GetString(string name, System.Globalization.CultureInfo culture)
        {
            switch (name)
            {
                case ParameterCannotBeNullOrEmpty: return "Parameter cannot be null or empty.";
                case ErrorInvalidFileName: return "The name contains characters that are not valid in a file name.";
                default: return name;
            }
        }

        public static string GetString(string name)
        {
            return GetString(name, System.Globalization.CultureInfo.CurrentUICulture);
        }
    }
}
