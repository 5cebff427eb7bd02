using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// The active project's settings that the language service reads.
    /// </summary>
    internal class ProjectInfo
    {
        /// <summary>
        /// The device of the active project, or null when there is none.
        /// </summary>
        public string CurrentDevice
        {
            get
            {
                var dte = Package.GetGlobalService(typeof(SDTE)) as EnvDTE.DTE;
                var projects = dte == null ? null : dte.ActiveSolutionProjects as Array;
                if (projects == null || projects.Length == 0)
                {
                    return null;
                }
                var project = projects.GetValue(0) as EnvDTE.Project;
                var handle = project == null ? null : project.Object as IProjectHandle;
                return handle == null ? null : handle.GetProperty("avrdevice");
            }
        }
    }
}
