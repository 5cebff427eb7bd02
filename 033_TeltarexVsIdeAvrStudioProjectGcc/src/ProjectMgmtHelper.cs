/*
 * Deletes the compiled outputs of one source path from the output folder of every configuration
 * under the project directory.
 */
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Project;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public static class ProjectMgmtHelper
    {
        public static void DeleteOutputFiles(string sourceFileName, AvrGCCNode projectNode)
        {
            // remove files from disk
            // NOTE: including intermediate output garbage
            try
            {
                foreach (AvrProjectConfig config in projectNode.ConfigurationManager.ProjectConfigurations)
                {
                    // For the source src\main.c in configuration Debug, this targets <project
                    // folder>\Debug\src\main.o and <project folder>\Debug\src\main.d.
                    string configDir = Path.Combine(projectNode.ProjectFolder, config.ConfigName);

                    // remove object
                    string obj = Path.ChangeExtension(sourceFileName, ".o");
                    string objPath = Path.Combine(configDir, obj);
                    // Missing files are skipped, so outputs that were never built cause no error.
                    if (File.Exists(objPath))
                        File.Delete(objPath);

                    // remove dependence
                    string dep = Path.ChangeExtension(sourceFileName, ".d");
                    string depPath = Path.Combine(configDir, dep);
                    if (File.Exists(depPath))
                        File.Delete(depPath);
                }
            }
            catch
            {
                // One failure stops all remaining deletions and is reported as a single warning
                // status instead of being thrown.
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Warning, "Failed to Delete output files"));
            }
        }
    }
}
