/*
 * Attaches handlers to the studio's standard save, save-all and build-solution commands and to the
 * solution's closing and renaming. A flag makes later calls return at once.
 */
using EnvDTE;
using Microsoft.VisualStudio;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public partial class AvrEditorSaveEvents
    {
        /// <summary>
        /// Hooks the save, save-all and build commands and the solution's closing and renaming, once.
        /// </summary>
        public void SubscribeSaveEvents()
        {
            // Without a DTE the flag stays false, so a later call can still subscribe.
            if (bAlreadySubscribed || _dte == null)
            {
                return;
            }

            // The command set GUID is formatted in braces, the form get_CommandEvents takes.
            string commandSet = VSConstants.GUID_VSStandardCommandSet97.ToString("B");
            // The events objects are kept in fields rather than locals, so they stay referenced
            // while the handlers are attached.
            _events = _dte.Events;
            _cmdFileSaveEvent = _events.get_CommandEvents(commandSet, (int)VSConstants.VSStd97CmdID.SaveProjectItem);
            _cmdFileSaveEvent.BeforeExecute += FileSave_BeforeExecute;
            _cmdSaveAllEvent = _events.get_CommandEvents(commandSet, (int)VSConstants.VSStd97CmdID.SaveSolution);
            _cmdSaveAllEvent.BeforeExecute += FileSaveAll_BeforeExecute;
            _cmdCompileEvent = _events.get_CommandEvents(commandSet, (int)VSConstants.VSStd97CmdID.BuildSln);
            _cmdCompileEvent.BeforeExecute += CompileEvent_BeforeExecute;
            _cmdSolutionSaveEvent = _events.SolutionEvents;
            _cmdSolutionSaveEvent.BeforeClosing += SolutionEvents_BeforeClosing;
            _cmdSolutionSaveEvent.Renamed += SolutionEvents_Renamed;
            bAlreadySubscribed = true;
        }
    }
}
