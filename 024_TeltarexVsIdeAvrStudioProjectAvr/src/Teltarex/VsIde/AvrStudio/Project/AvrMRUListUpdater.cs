/*
 * Static helpers that drive the shell's start page through DTE commands and edit the start page
 * MRU list through the MRU service. Every method catches any exception and reports it as an
 * Information status, so callers never see a failure. Start page commands use code 21500 and MRU
 * edits use code 15000. A null DTE or a null MRU service makes the call do nothing.
 */
using System;

using EnvDTE;

using ObvaFen.Services;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Project
{    
    /// <summary>
    /// Helper for interacting with the start page and its MRU list in Visual Studio.
    /// </summary>
    public static class AvrMRUListUpdater
    {
        public static void ShowStartPage()
        {
            try
            {
                DTE dte = ShellServices.DTE();

                if (dte != null)
                {
                    dte.ExecuteCommand("View.StartPage");
                }
            }
            catch (Exception ex)
            {
                // The status carries ex.InnerException, not ex itself, so the outer exception
                // survives only as its message.
                ATServiceProvider.StatusService.ReportStatus(new Status(21500,
                    StatusSeverity.Information, string.Format("Could not open Start Page. {0}", ex.Message), ex.InnerException));
            }
            
        }

        public static void AddToProjectMruList(string solutionFilePath)
        {
            try
            {
                IStartPageMRUList mruService = ATServiceProvider.StartPageMRUListService;

                if (mruService != null)
                {
                    // A null path is passed on unchanged. Only the status message replaces it with
                    // an empty string.
                    mruService.Add(solutionFilePath);
                }
            }
            catch (Exception ex)
            {
                IStatus status = new Status(15000, StatusSeverity.Information,
                    string.Format("Failed to add solution '{0}' to the MRU list. {1}",
                                    solutionFilePath ?? string.Empty,
                                    ex.Message),
                    ex.InnerException);

                ATServiceProvider.StatusService.ReportStatus(status);
            }
        }

        public static void RemoveFromProjectMruList(string solutionFilePath)
        {
            try
            {
                IStartPageMRUList mruService = ATServiceProvider.StartPageMRUListService;

                if (mruService != null)
                {
                    mruService.Remove(solutionFilePath);
                }
            }
            catch (Exception ex)
            {
                // Uses the same code 15000 as adding, so the two failures differ only in their
                // message text.
                IStatus status = new Status(15000, StatusSeverity.Information, string.Format("Failed to remove solution '{0}' to the MRU list. {1}", solutionFilePath ?? string.Empty, ex.Message), ex.InnerException);
                ATServiceProvider.StatusService.ReportStatus(status);
            }
        }

        public static void CloseStartPageIfActive()
        {
            try
            {
                DTE dte = ShellServices.DTE();

                if (dte != null)
                {
                    // The start page is recognised only by its exact caption "Start Page". If
                    // ActiveWindow is null, the resulting exception is caught and reported below.
                    if (dte.ActiveWindow.Caption == "Start Page")
                        dte.ExecuteCommand("Window.CloseDocumentWindow");
                }
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(21500,
                    StatusSeverity.Information, string.Format("Could not close the active Start Page. {0}", ex.Message), ex.InnerException));
            }
        }
    }
}
