/*
 * Sets up the package when the shell loads it. It registers the live watch command set and
 * subscribes to solution and debugger events through the automation model. Most commands get a
 * status handler, so the shell can query them before showing them. The tool window and help
 * commands are plain menu commands with no status query.
 */
using System;
using System.ComponentModel.Design;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace DalmeRio.LiveWatch
{
    public sealed partial class LiveWatchPackage
    {
        /// <summary>
        /// Registers the menu commands and follows the solution and debugger events.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu service no command is registered, but the event hookup below still
            // runs.
            if (null != mcs)
            {
                mcs.AddCommand(new MenuCommand(ShowToolWindow, new CommandID(GuidList.guidLiveWatchCmdSet, (int)PkgCmdIDList.cmdidLiveWatchTool)));
                AddCommand(mcs, PkgCmdIDList.cmdidTimer, ToggleTimer, timercommand_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidDelete, WatchDelete, deletecommand_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidRemoveAll, WatchDeleteAll, deleteallcommand_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidWriteToFile, WatchWrite, writecommand_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidOptions, SetOptions, optionscommand_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidDisableToggle, DisableToggle, disablecommand_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidAddHistory, AddHistory, addgraphcommand_BeforeQueryStatus);
                mcs.AddCommand(new MenuCommand(RunHelp, new CommandID(GuidList.guidLiveWatchCmdSet, (int)PkgCmdIDList.cmdidHelp)));
            }

            DTE dte = (DTE)GetGlobalService(typeof(DTE));
            if (dte != null)
            {
                // The events objects are kept in fields, because a subscription made on a
                // temporary events object can stop firing once that object is collected.
                _solutionEvents = dte.Events.SolutionEvents;
                _solutionEvents.AfterClosing += solutionEvents_AfterClosing;
                _solutionEvents.ProjectAdded += OnProjectAdded;
                _debuggerEvents = dte.Events.DebuggerEvents;
                _debuggerEvents.OnEnterDesignMode += debuggerEvents_OnEnterDesignMode;
                _debuggerEvents.OnEnterBreakMode += debuggerEvents_OnEnterBreakMode;
            }
        }

        private static void AddCommand(OleMenuCommandService mcs, uint id, EventHandler invoke, EventHandler beforeQueryStatus)
        {
            // OleMenuCommand, unlike MenuCommand, raises BeforeQueryStatus. This lets the handler
            // update the command's state before the shell shows it.
            OleMenuCommand command = new OleMenuCommand(invoke, new CommandID(GuidList.guidLiveWatchCmdSet, (int)id));
            command.BeforeQueryStatus += beforeQueryStatus;
            mcs.AddCommand(command);
        }
    }
}
