using ObvaFen.Services;
using System;
using System.Runtime.InteropServices;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ObvaFen.Utilities.Template;

namespace Teltarex.VsIde.AvrStudio.Project.OpenObjectFileForDebugging
{
    /// <summary>
    /// COM-visible with an auto-dual class interface so automation clients, such as integration
    /// tests reached through the package's automation object, can call its methods by name or
    /// through the vtable.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AutoObjProjectCreatorEngine
    {
        /// <summary>
        /// This method creates a project for debugging the given object file
        /// </summary>
        /// <param name="objfilepath">Path of the object file to be simulated or emulated</param>
        /// <param name="aliasfilepath">Path to the text file in which the function addresses and their mangled names are stored</param>
        /// <param name="devname">Name of the device to be used</param>
        public void CreateProjFromObj(string objfilepath, string aliasfilepath, string devname)
        {
            // Any failure is reported to the user through the status service instead of
            // propagating across the COM boundary to the automation caller.
            try
            {
                // The project name and parent folder come from the same defaults the menu command
                // uses; only the object file, device and simulator tool are fixed here.
                ObjProjectsCreator objprojcreator = new ObjProjectsCreator(this.InitCreationParameters(objfilepath, devname));
                objprojcreator.AliasFilePath = aliasfilepath;

                //Bool used in this way only for VSI integration test

                objprojcreator.IAmFromIntegrationTest = true;

                // Creation runs only after the alias file path and the integration-test flag are
                // set, so both are in place when the creator reads them.
                objprojcreator.CreateObjProject();
            }
            catch (Exception e)
            {

                // Code 15000 is the same status code used by the menu command's error path; the
                // inner exception travels with the message.
                IStatus status = new Status(15000, StatusSeverity.Error, e.Message, e.InnerException);
                ATServiceProvider.StatusService.ReportStatusInteractive(status);

            }
        }
        /// <summary>
        /// Returns a CreationParameters Instance suitable for creating a simulator project for breakpoints etc
        /// </summary>
        /// <param name="fullobjfilepath">Path of the object file</param>
        /// <param name="devname">Name of the device</param>
        /// <returns></returns>
        private CreationParameters InitCreationParameters(string fullobjfilepath, string devname)
        {
            String defaultbasefolder = ObjProjectUtilities.GetDefaultBaseFolderForProjectCreation();
            String defaultprojectname = ObjProjectUtilities.GetDefaultProjectNameForProjectCreation();

            // Wizard and remapper dialog are suppressed so creation can run without user
            // interaction, and the object file is linked rather than copied.
            CreationParameters creationParameters = new CreationParameters
            {
                ProjectName = defaultprojectname,
                ProjectParentFolderLocation = defaultbasefolder,
                ObjectFilePath = fullobjfilepath,
                AVRDeviceName = devname,
                AvrToolName = "com.teltarex.avrdbg.tool.simulator",
                FolderCreationPattern = RootFolderCreationPattern.NoFolders,
                IsLinkFile = true,
                SuppressWizard = true,
                SuppressRemapperDialog = true,

            };

            return creationParameters;

        }

    }
}
