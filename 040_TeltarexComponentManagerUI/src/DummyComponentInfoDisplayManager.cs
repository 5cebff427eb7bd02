/*
 * Display manager that approves every request without showing any UI, so automated upgrades
 * proceed without a dialog.
 */
using System.Collections.Generic;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public class DummyComponentInfoDisplayManager : IGuiComponentInfoDisplayManager
    {
        public DummyComponentInfoDisplayManager(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public bool Show(IEnumerable<GuiComponentInfo> guiComponentInfos)
        {
            return true;
        }

        public bool Show(IEnumerable<GuiComponentInfo> guiComponentInfos, out List<ComponentContext> selectedPackInfo)
        {
            // Sets the selection to null rather than an empty list, so callers of the approver's
            // out overload receive null after approval.
            selectedPackInfo = null;
            return true;
        }
    }
}
