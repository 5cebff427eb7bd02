using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// What a debug-only project is made of: its name and place, the object file, device and tool.
    /// </summary>
    public class CreationParameters
    {
        public string ProjectName { get; set; }

        public string ProjectParentFolderLocation { get; set; }

        public string ObjectFilePath { get; set; }

        public string AVRDeviceName { get; set; }

        public string AvrToolName { get; set; }

        public RootFolderCreationPattern FolderCreationPattern { get; set; }

        /// <summary>
        /// The project links the object file where it is instead of copying it into the project folder.
        /// </summary>
        public bool IsLinkFile { get; set; }

        public bool SuppressWizard { get; set; }

        public bool SuppressRemapperDialog { get; set; }
    }
}
