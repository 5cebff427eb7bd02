/*
 * Strips trailing whitespace from open AVR editor documents before save, save-all, compile and
 * solution close, and updates the recent-project list when the solution is renamed. A single
 * lazily created instance holds the DTE object and the command and solution event sources.
 * Single-file save trims only the active document, while the other triggers walk every project
 * item and trim open, modified AVR files. Nothing is trimmed unless the RemoveTrailingWhiteSpace
 * editor setting converts to true.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using EnvDTE;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public partial class AvrEditorSaveEvents
    {

        #region Singleton Instnace

        /// <summary>
        /// Volatile together with the lock in Instance, so a thread that sees a non-null value sees
        /// a fully constructed object.
        /// </summary>
        private static volatile AvrEditorSaveEvents _instance;

        /// <summary>
        /// Flag intended to guard against subscribing the handlers more than once.
        /// </summary>
        private bool bAlreadySubscribed = false;

        private static object syncRoot = new Object();
        /// <summary>
        /// Double-checked creation: the unlocked test avoids locking after the first call, and the
        /// second test inside the lock stops two racing threads from each creating an instance.
        /// </summary>
        public static AvrEditorSaveEvents Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new AvrEditorSaveEvents();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region private members
        private DTE _dte;
        private Events _events;
        private CommandEvents _cmdFileSaveEvent;
        private SolutionEvents _cmdSolutionSaveEvent;
        private CommandEvents _cmdSaveAllEvent;
        private CommandEvents _cmdCompileEvent;
        #endregion

        public DTE Dte
	    {
		    get { return _dte;}
		    set { _dte = value;}
	    }

        #region EventHandlers

        private void CompileEvent_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            RemoveTrailingWhiteSpaces();
        }

        private void SolutionEvents_BeforeClosing()
        {
            RemoveTrailingWhiteSpaces();
        }

        private void FileSaveAll_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            RemoveTrailingWhiteSpaces();
        }

        /// <summary>
        /// Passes false so that only the active document is trimmed, not every open AVR file.
        /// </summary>
        private void FileSave_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            RemoveTrailingWhiteSpaces(false);
        }

        /// <summary>
        /// Uses the solution's new file name as the replacement entry for OldName, and does nothing
        /// when no solution is loaded.
        /// </summary>
        private void SolutionEvents_Renamed(string OldName)
        {
            if (Dte.Solution != null)
            {
                ChangeMRUList(OldName, Dte.Solution.FileName);
            }
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// In single-document mode both _dte and _cmdFileSaveEvent must be set. In all-documents
        /// mode every project's top-level items are walked. Any exception, including a failed
        /// setting conversion, is reported as an error status and not rethrown, so the save or
        /// compile still proceeds.
        /// </summary>
        private void RemoveTrailingWhiteSpaces(bool bAllOpenDocuments = true)
        {
            //RemoveTrailingWhiteSpace is only for AVR file's
            try
            {
                //Check for User Settings
                if (Convert.ToBoolean(AvrStudio.Project.CustomEditorSettingsContainer.GetPropertyValue("RemoveTrailingWhiteSpace")))
                {
                    if (bAllOpenDocuments == false)
                    {
                        if ((_dte != null) && (_cmdFileSaveEvent != null))
                        {
                            ReplaceEmptyStringForWhiteSpace(_dte.ActiveDocument);
                        }
                    }
                    else
                    {
                        foreach (EnvDTE.Project project in _dte.Solution.Projects)
                        {
                            foreach (EnvDTE.ProjectItem item in project.ProjectItems)
                            {
                                RemoveTrailingWhiteSpaces(item, bAllOpenDocuments);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Error, "No trailing whitespace found.", ex));
            }
        }
        //Recursive method to remove white spaces from nested Item's
        private void RemoveTrailingWhiteSpaces(ProjectItem item, bool bAllOpenDocuments)
        {
            // Only open, unsaved AVR file nodes are trimmed, so files already on disk are not
            // touched. Folder nodes are recursed into, and all other item kinds are skipped.
            if (item.Object is Teltarex.VsIde.AvrStudio.Project.Management.AvrFileNode)
            {
                if (item.get_IsOpen(Constants.vsViewKindAny) && item.IsDirty)
                {

                    ReplaceEmptyStringForWhiteSpace(item.Document);
                }
            }
            else if (item.Object is Teltarex.VsIde.AvrStudio.Project.Management.AvrFolderNode)
            {
                foreach (ProjectItem projectItem in item.ProjectItems)
                {
                    RemoveTrailingWhiteSpaces(projectItem, bAllOpenDocuments);
                }
            }
        }
        private void ReplaceEmptyStringForWhiteSpace(Document doc)
        {
            // Removes runs of spaces, tabs and form feeds that sit directly before a line break;
            // the lookahead keeps the break itself. Example: "mov r1, r2 \t\r\n" becomes "mov r1,
            // r2\r\n". Whitespace at the end of a final line without a line break is not matched.
            doc.ReplaceText(@"[ \t\f]+(?=\r\n|\n)", string.Empty, (int)vsFindOptions.vsFindOptionsRegularExpression);
        }

        /// <summary>
        /// Removes the old name before adding the new one, so the list ends up holding only the
        /// renamed solution; the start page is shown for the update and closed again only if it is
        /// active.
        /// </summary>
        private void ChangeMRUList(string oldName, string newName)
        {
            AvrMRUListUpdater.ShowStartPage();
            AvrMRUListUpdater.RemoveFromProjectMruList(oldName);
            AvrMRUListUpdater.AddToProjectMruList(newName);
            AvrMRUListUpdater.CloseStartPageIfActive();
        }

        #endregion

    }
}
