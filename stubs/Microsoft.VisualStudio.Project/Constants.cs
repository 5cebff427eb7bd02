// Stand-in for the managed project framework (outside code, not served by any registry):
// command status flags, menu ids, project-file names and small enums.
using System;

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

    /// <summary>Command sets and context menus of the shell, as the shell's own VsMenus gives them.</summary>
    public static class VsMenus
    {
        public static readonly Guid guidStandardCommandSet97 = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97;
        public static readonly Guid guidStandardCommandSet2K = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet2K;
        public static readonly Guid guidVsUIHierarchyWindowCmds = Microsoft.VisualStudio.Shell.VsMenus.guidVsUIHierarchyWindowCmds;
        public static readonly int IDM_VS_CTXT_PROJNODE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_PROJNODE;
        public static readonly int IDM_VS_CTXT_FOLDERNODE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_FOLDERNODE;
        public static readonly int IDM_VS_CTXT_ITEMNODE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_ITEMNODE;
        public static readonly int IDM_VS_CTXT_REFERENCEROOT = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_REFERENCEROOT;
        public static readonly int IDM_VS_CTXT_REFERENCE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_REFERENCE;
        public static readonly int IDM_VS_CTXT_NOCOMMANDS = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_NOCOMMANDS;
    }

    public static class ProjectFileConstants
    {
        public const string Include = "Include";
        public const string Name = "Name";
        public const string Compile = "Compile";
        public const string None = "None";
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
    }

    /// <summary>Message texts of the framework.</summary>
    public static class SR
    {
        public const string ParameterCannotBeNullOrEmpty = "ParameterCannotBeNullOrEmpty";
        public const string ErrorInvalidFileName = "ErrorInvalidFileName";

        public static string GetString(string name, System.Globalization.CultureInfo culture)
        {
            // Texts are fixed English strings whatever the culture, and any other name comes back
            // as given, while the framework's SR looks names up in its resources for the culture.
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
