using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ObvaFen.Services;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public static class AvrProjectUpgradeHelper
    {
        public static void SetValueIfNotExist(AvrProjectNode projectNode, string propName, string propValue)
        {
            if (string.IsNullOrEmpty(projectNode.GetProjectProperty(propName)))
            {
                projectNode.SetProjectProperty(propName, propValue);
            }
        }

        /// <summary>
        /// Returns null for object projects, with no prompt and no backup. Throws E_ABORT when the
        /// user does not choose Upgrade. Otherwise copies the project and solution to versioned
        /// backup names.
        /// </summary>
        public static UserInteractionResult TakeBackupOfProjectFile(AvrProjectNode projectNode, AvrProjectVersion oldVersion, AvrProjectVersion newVersion)
        {
            EnvDTE.DTE dte = Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;

            if (projectNode.GetProjectProperty("ObjectProjectType") != null)
            {
                // object project file upgrade, so no question asked to user and no backup required as no visible changes with project file
                return null;
            }

            string currentProjectFile = Path.Combine(projectNode.ProjectFolder, projectNode.ProjectFile);
            string currentProjectFolder = Path.GetDirectoryName(currentProjectFile);
            string projectFile = currentProjectFile;
            string projectFileExtn = Path.GetExtension(projectFile);

            string currentSolutionFile = dte.Solution.FileName;
            string solutionFileExtn = Path.GetExtension(currentSolutionFile);

            // The backup names are worked out before the prompt because the message shows them to
            // the user.
            StringBuilder oldProjectFilename = GetNewName(oldVersion, projectFile, projectFileExtn);
            string oldSolutionFilename = GetNewName(oldVersion, currentSolutionFile, solutionFileExtn).ToString();

            UserInteractionResult msgBoxResult = ProjectFileUpgraderDialog.ShowProjectFileUpgraderDialog(
                string.Format("Project and its default contents/settings will be upgraded from v{0} to {1}.\nTo work with Norvador Studio {0} use the backup solution or project '{2} or {3}'",
                oldVersion, "current version", Path.GetFileName(oldSolutionFilename), Path.GetFileName(oldProjectFilename.ToString())));            

            if (msgBoxResult == null)
            {
                ErrorHandler.ThrowOnFailure(VSConstants.E_ABORT);
            }
            else if (msgBoxResult.UpgradeProject)
            {
                ATServiceProvider.StatusService.ReportInformation(string.Format("{0} of project selected", ProjectFileUpgraderDialog.UpgradeButton));
                // keeping old project file details also be constructed and did complete file copy as we cannot save project file 
                // because DTE is still not in backup state it has to be this way, hence copying the files explicitly
                if (currentProjectFolder != null && currentProjectFile != null)
                {
                    // current project file which user had
                    File.Copy(Path.Combine(currentProjectFolder, currentProjectFile), oldProjectFilename.ToString(), true);
                        
                    // current solution file which user had, no need to verify if it was saved or not
                    if (!string.IsNullOrEmpty(oldSolutionFilename))
                    {
                        // do not overwrite if the solution name has already changed in backup
                        if (!File.Exists(oldSolutionFilename))
                        {
                            // An existing backup solution is kept, but the project name inside it
                            // is still rewritten below.
                            File.Copy(currentSolutionFile, oldSolutionFilename, true);
                        }

                        // open old solution and replace current project file name to old project file name
                        File.WriteAllText(oldSolutionFilename, Regex.Replace(File.ReadAllText(oldSolutionFilename), ConstructRegexReplacePattern(currentProjectFile), Path.GetFileName(oldProjectFilename.ToString())));
                    }
                }
            }
            else
            {
                // abort the load, as user has not confirmed the project file upgrade
                // E_ABORT gets converted to return code S_FALSE in AvrProjectNode::Load 
                // where the AvrProjectNode load fails
                ErrorHandler.ThrowOnFailure(VSConstants.E_ABORT);
            }

            return msgBoxResult;
        }

        private static string ConstructRegexReplacePattern(string currentProjectFile)
        {
            return Regex.Escape(Path.GetFileName(currentProjectFile));
        }

        /// <summary>
        /// If the version prints as "5.0", App.cproj becomes App_5_0.cproj, App_5_0.cproj becomes
        /// App_5_0(1).cproj, and App_5_0(1).cproj becomes App_5_0(2).cproj. Empty input returns an
        /// empty builder.
        /// </summary>
        private static StringBuilder GetNewName(AvrProjectVersion oldVersion, string oldFile, string oldFileExtn)
        {
            StringBuilder newFileName = new StringBuilder();

            if (string.IsNullOrEmpty(oldFile))
                return newFileName;

            string oldFileNameNoExtn = string.Empty;
            string versionString = oldVersion.ToString().Replace(".", "_");
            int copyNoForNewName = 0;

            if (oldFile != null && oldFileExtn != null)
            {
                // Every occurrence of the extension text in the path is removed, not only the last
                // one.
                oldFileNameNoExtn = oldFile.Replace(oldFileExtn, string.Empty);
            }

            if (IsAlreadyRenamed(oldFileNameNoExtn, versionString))
            {
                if (IsAlreadyFirstCopyTaken(oldFileNameNoExtn, ref copyNoForNewName))
                {
                    // increase the count by 1, so that the new copy count maintains correct sequentially
                    newFileName.Append(Regex.Replace(oldFileNameNoExtn, @"(\()([0-9])(\))$", "(" + copyNoForNewName + ")"));
                }
                else
                {
                    newFileName.Append(oldFileNameNoExtn);
                    newFileName.Append("(1)");
                }
                // do not append the version string as already it has version in it                
            }
            else
            {
                newFileName.Append(oldFileNameNoExtn);   // name without extn
                newFileName.Append("_");
                newFileName.Append(versionString);       // _5.0.872
            }
            newFileName.Append(oldFileExtn);         // .atsln 

            return newFileName;
        }

        private static bool IsAlreadyRenamed(string fileName, string verString)
        {
            // if string ends with digits within round brackets coming after version
            return Regex.Match(fileName, verString + @"(\([0-9]\))?$").Success;
        }

        private static bool IsAlreadyFirstCopyTaken(string fileName, ref int value)
        {
            // if string ends with digits within round brackets
            var match = Regex.Match(fileName, @"(\()([0-9])(\))$");
            if (match.Success)
            {
                var regexGrp = match.Groups[2];
                // Group 2 is that single digit, for example "(3)" gives 3, and the next copy
                // number is 4.
                value = Convert.ToInt16(regexGrp.Value);
                value = value + 1; // copy number should represent next new copy of project file and solution files getting warned to the user
                return true;
            }

            return false;
        }
    }
}
