/*
 * TargetItem wraps a tool for display in a list. It forwards the name and connection flags to the
 * tool and adds a bindable TargetState text. TargetList is an observable collection of these
 * items. It finds items by tool reference, and SyncToToolsList recomputes each item's state label
 * from the tool's current flags and the tool selected in the programming dialog.
 */
using System.Windows;
using System.Windows.Controls;

using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.DebugTool;
using Teltarex.VsIde.AvrStudio.Services.DeviceService.DeviceInfo;
using Teltarex.VsIde.AvrStudio.Services.DeviceService.UniCfg;
using System.Collections.ObjectModel;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class TargetItem : DependencyObject
    {
        public TargetItem(IKnownTool tool)
        {
            Tool = tool;
            TargetState = string.Empty;
        }

        public IKnownTool Tool { get; private set; }
        public string Name
        {
            get { return Tool.Name;}
        }
        public string ToolName
        {
            get { return Tool.ToolName; }
        }
        public string ToolIdentifier
        {
            // Tools that are not a KnownTool have an empty identifier.
            get { return (Tool is KnownTool) ? (Tool as KnownTool).ToolIdentifier : string.Empty; }
        }
        public bool IsConnected
        {
            get { return Tool.IsConnected; }
        }
        public bool IsOnUsbList
        {
            get { return Tool.IsOnUsbList; }
        }

        private static readonly DependencyProperty TargetStateProperty =
            DependencyProperty.Register("TargetState",
            typeof(string), typeof(TargetItem));
        /// <summary>
        /// Starts empty and is set only by TargetList.SyncToToolsList in this code.
        /// </summary>
        public string TargetState
        {
            get { return (string)GetValue(TargetStateProperty); }
            set { SetValue(TargetStateProperty, value); }
        }

        public override string ToString()
        {
            return this.Name;
        }
    };

    public class TargetList : ObservableCollection<TargetItem>
    {
        public void Add(IKnownTool tool)
        {
            Add(new TargetItem(tool));
        }

        /// <summary>
        /// Removes the first item wrapping this tool. If no item wraps it, the lookup gives null
        /// and nothing is removed.
        /// </summary>
        public void Delete(IKnownTool tool)
        {
            TargetItem targetItem = SearchTargetItem(tool);

            Remove(targetItem);
        }

        /// <summary>
        /// Matches by reference identity of the tool, because == on an interface type compares
        /// references.
        /// </summary>
        public bool Contains(IKnownTool tool)
        {
            return this.Any(targetItem => targetItem.Tool == tool);
        }

        /// <summary>
        /// The checks run in order. A connected tool that is not the selected one shows "[Busy]",
        /// otherwise a tool missing from the USB list shows "[Disconnected]", otherwise the label
        /// is empty. So the selected tool, even when connected, shows "[Disconnected]" if it has
        /// left the USB list.
        /// </summary>
        public void SyncToToolsList(IKnownTool currentTargetSelectedInProgDlg)
        {
            // Update availability and connection state of items
            foreach (TargetItem targetItem in this.Items)
            {
                if (targetItem.Tool.IsConnected && targetItem.Tool != currentTargetSelectedInProgDlg)
                {
                    targetItem.TargetState = "[Busy]";
                }
                else if (!targetItem.Tool.IsOnUsbList)
                {
                    targetItem.TargetState = "[Disconnected]";
                }
                else
                {
                    targetItem.TargetState = string.Empty;
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first item holding the same tool reference, or null when
        /// there is none.
        /// </summary>
        internal TargetItem SearchTargetItem(IKnownTool tool)
        {
            int count = Count;
            for (int i = 0; i < count; ++i)
            {
                if (this[i].Tool == tool)
                {
                    return this[i];
                }
            }
            return null;
        }
    }
}
