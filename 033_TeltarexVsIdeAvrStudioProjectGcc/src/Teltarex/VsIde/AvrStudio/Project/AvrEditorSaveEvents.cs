/*
 * Keeps a process-wide singleton whose handlers for file save, save all, compile and solution
 * close strip trailing spaces, tabs and form feeds from documents. A rename handler updates the
 * recent-projects list. Stripping runs only when the editor setting RemoveTrailingWhiteSpace is
 * true. A single-file save cleans the active document, while the other handlers walk every project
 * item in the solution. All handlers read the DTE held in _dte, set through Dte.
 */
using System;
using EnvDTE;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public class AvrEditorSaveEvents
    {
        /// <summary>
        /// Double-checked locking: volatile makes the unlocked null check see a fully built
        /// instance, and the lock ensures only one is created.
        /// </summary>
        private static volatile AvrEditorSaveEvents _instance;
        private static object syncRoot = new Object();

        private bool bAlreadySubscribed = false;

        private DTE _dte;
        private Events _events;

		/// <summary>
		/// _cmdFileSaveEvent must be non-null for a single-file save to strip anything.
		/// </summary>
		private CommandEvents _cmdFileSaveEvent;
		private SolutionEvents _cmdSolutionSaveEvent;
		private CommandEvents _cmdSaveAllEvent;
        private CommandEvents _cmdCompileEvent;

	    public static AvrEditorSaveEvents Instance
	    {
		    get
		    {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                            _instance = new AvrEditorSaveEvents();
                    }
                }

                return _instance;
            }
        }

        public DTE Dte
        {
            get { return _dte; }
            set { _dte = value; }
        }

        private void CompileEvent_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut,
                                               ref bool CancelDefault)
        {
            RemoveTrailingWhiteSpaces(true);
        }

        private void SolutionEvents_BeforeClosing()
        {
            RemoveTrailingWhiteSpaces(true);
        }

        private void FileSaveAll_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            RemoveTrailingWhiteSpaces(true);
        }

        /// <summary>
        /// A single save cleans only the active document; the other handlers pass true to cover
        /// every project.
        /// </summary>
        private void FileSave_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            RemoveTrailingWhiteSpaces(false);
        }

        /// <summary>
        /// Runs only when a solution object exists; the new name is the solution's current
        /// FileName.
        /// </summary>
        private void SolutionEvents_Renamed(string OldName)
        {
            if (Dte.Solution != null)
            {
                ChangeMRUList(OldName, Dte.Solution.FileName);
            }
        }

	    /// <summary>
	    /// Convert.ToBoolean turns a null setting into false, while a non-boolean string throws and
	    /// is caught. Projects and items use 1-based indexes, hence the loops from 1 to Count. Any
	    /// exception, including a null _dte on the all-documents path, is reported as a status
	    /// instead of being thrown.
	    /// </summary>
	    private void RemoveTrailingWhiteSpaces(bool bAllOpenDocuments = true)
	    {
            try
            {
                bool bRemoveTrailingWhitespaces = Convert.ToBoolean(CustomEditorSettingsContainer.GetPropertyValue("RemoveTrailingWhiteSpace"));

                if (bRemoveTrailingWhitespaces)
                {
                    if (!bAllOpenDocuments)
                    {
                        if (_dte != null && _cmdFileSaveEvent != null)
                        {
                            ReplaceEmptyStringForWhiteSpace(_dte.ActiveDocument);
                        }
                    }
                    else
                    {
                        int projectReferencesCount = _dte.Solution.Projects.Count;

                        for (int projectIndex = 1; projectIndex <= projectReferencesCount; projectIndex++)
                        {
                            EnvDTE.Project project = _dte.Solution.Projects.Item(projectIndex);

                            int itemCount = project.ProjectItems.Count;

                            for (int itemIndex = 1; itemIndex <= itemCount; itemIndex++)
                            {
                                RemoveTrailingWhiteSpaces(project.ProjectItems.Item(itemIndex), bAllOpenDocuments);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(12000, global::ObvaFen.Services.StatusSeverity.Undefined, "No trailing whitespace found.", ex));
            }
	    }

        /// <summary>
        /// Recurses into folder nodes; a file node is cleaned only when it is open in any view and
        /// has unsaved changes, and other item kinds are skipped.
        /// </summary>
        private void RemoveTrailingWhiteSpaces(ProjectItem item, bool bAllOpenDocuments)
        {
            if (item.Object is AvrFileNode)
            {
                //Condition for all visible documents
                if (item.get_IsOpen(EnvDTE.Constants.vsViewKindAny) 
                    && item.IsDirty)
                {
                    ReplaceEmptyStringForWhiteSpace(item.Document);
                }
            }
            else if (item.Object is AvrFolderNode)
            {
                int itemCount = item.ProjectItems.Count;

                for (int itemIndex = 1; itemIndex <= itemCount; itemIndex++)
                {
                    RemoveTrailingWhiteSpaces(item.ProjectItems.Item(itemIndex), bAllOpenDocuments);
                }
            }
        }

	    /// <summary>
	    /// Removes runs of spaces, tabs and form feeds that sit right before a line break, so "x =
	    /// 1;  \t\r\n" becomes "x = 1;\r\n". Whitespace at the very end of a document with no line
	    /// break after it is kept.
	    /// </summary>
	    private void ReplaceEmptyStringForWhiteSpace(Document doc)
	    {
            doc.ReplaceText(@"[ \t\f]+(?=\r\n|\n)", String.Empty, (int)(vsFindOptions.vsFindOptionsRegularExpression));
	    }

        /// <summary>
        /// The old entry is removed before the new one is added, so renaming to the same name
        /// leaves an entry in the list.
        /// </summary>
        private void ChangeMRUList(string oldName, string newName)
        {
            AvrMRUListUpdater.ShowStartPage();

            AvrMRUListUpdater.RemoveFromProjectMruList(oldName);
            AvrMRUListUpdater.AddToProjectMruList(newName);

            AvrMRUListUpdater.CloseStartPageIfActive();
        }
    }
}
