/*
 * Shows the version selector as a modal dialog for one component and packs the view model's final
 * state into a VersionChangeData.
 */
using Teltarex.ComponentManagerUI.View;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public class GuiComponentVersionDisplayManager : IGuiComponentVersionDisplayManager
    {

        private readonly IProjectComponentManager _componentManager;

        public GuiComponentVersionDisplayManager(IProjectComponentManager componentManager)
        {
            _componentManager = componentManager;
        }

        public VersionChangeData Show(IProjectComponent projectComponent)
        {
            var componentVersionSelectorControl = new ComponentVersionSelectorControl();
            var vm = new ComponentVersionSelectorControlVM(_componentManager, projectComponent);
            componentVersionSelectorControl.Init(vm);
            // A null dialog result is treated as no change.
            bool? isVersionchanged = componentVersionSelectorControl.ShowModal();
            // The view model values are read after the dialog closes, so they hold the user's last
            // choices.
            return new VersionChangeData(isVersionchanged ?? false, vm.UseLatestVersion, vm.SelectedVersion, vm.ComponentContexts);
        }
    }
}
