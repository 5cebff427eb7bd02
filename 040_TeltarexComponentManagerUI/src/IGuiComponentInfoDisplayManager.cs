/*
 * Defines how component info is shown to the user, returning a bool and optionally the selected
 * component contexts.
 */
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;
using System.Collections.Generic;

namespace Teltarex.ComponentManagerUI
{
    public interface IGuiComponentInfoDisplayManager
    {
        bool Show(IEnumerable<GuiComponentInfo> guiComponentInfos);

        bool Show(IEnumerable<GuiComponentInfo> guiComponentInfos, out List<ComponentContext> selectedCompsPackContext);
    }
}
