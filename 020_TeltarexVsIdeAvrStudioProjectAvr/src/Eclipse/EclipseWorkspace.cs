/*
 * Treats the immediate subfolders of a workspace folder as Eclipse projects. GetProjects yields
 * one entry per subfolder, lazily, parsing each only as it is enumerated, and GetProject looks one
 * up by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
    public class EclipseWorkspace
    {
        DirectoryInfo workspaceDirectory;
        public EclipseWorkspace(DirectoryInfo directory)
        {
            workspaceDirectory = directory;
        }
        public IEnumerable<EclipseProject> GetProjects()
        {
            foreach (DirectoryInfo directoryInfo in workspaceDirectory.GetDirectories())
            {
                // Needs both .project and .cproject; other folders still yield an entry flagged
                // invalid, so every subfolder appears in the result.
                if (EclipseProject.IsProjectDirectory(directoryInfo) && CProject.IsProjectDirectory(directoryInfo))
                {
                    yield return new EclipseProject(directoryInfo);
                }
                else 
                {
                    yield return new EclipseProject() { ProjectInformation = new ProjectInfo( true, "Unsupported AVR32 Project directory"), ProjectDirectoryInfo = directoryInfo };
                }
            }
        }

        public EclipseProject GetProject(string projectName)
        {
            // The name is used as a search pattern, so wildcards also match and the first match is
            // taken.
            DirectoryInfo directoryInfo = workspaceDirectory.EnumerateDirectories(projectName).FirstOrDefault();
            if (directoryInfo == null)
            {
                throw new ArgumentException("No project with name " + projectName + " found.");
            }
            
            // Requires only .project, unlike GetProjects, which also requires .cproject.
            if (!EclipseProject.IsProjectDirectory(directoryInfo))
            {
                throw new ArgumentException(projectName + " is not a project directory.");
            }

            return new EclipseProject(directoryInfo);
        }
    }
}
