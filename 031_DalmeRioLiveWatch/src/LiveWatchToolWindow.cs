/*
 * Defines two tool window panes: the Live Watch pane, which carries a toolbar from the command set
 * and hosts a LiveWatchControl, and the history pane, which hosts a HistoryControl. Both use
 * bitmap 301 at index 1.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace DalmeRio.LiveWatch {
    /// <summary>
    /// Must equal guidToolWindowPersistanceString in GuidList.
    /// </summary>
    [Guid("dc914d4c-861a-4549-9508-691a63de2356")]
    public class LiveWatchToolWindow : ToolWindowPane {
        public LiveWatchToolWindow() : base(null) {
            Caption = Resources.ToolWindowTitle;

            BitmapResourceID = 301;
            BitmapIndex = 1;

            ToolBar = new System.ComponentModel.Design.CommandID(GuidList.guidLiveWatchCmdSet, 4096);

            Content = new LiveWatchControl();
        }
    }

    public class HistoryWindow : ToolWindowPane {
        public HistoryWindow() : base(null) {
            Caption = Resources.HistoryWindowTitle;

            BitmapResourceID = 301;
            BitmapIndex = 1;

            Content = new HistoryControl();
        }
    }
}
