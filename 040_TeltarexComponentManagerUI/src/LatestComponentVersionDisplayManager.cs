/*
 * Builds and initializes the version selector and its view model like the GUI display manager but
 * never shows it, so the change is decided without user input.
 */
using Teltarex.ComponentManagerUI.View;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public class LatestComponentVersionDisplayManager : IGuiComponentVersionDisplayManager
    {

        private readonly IProjectComponentManager _componentManager;
        private bool _useLatestVersion;

        public LatestComponentVersionDisplayManager(IProjectComponentManager componentManager, bool useLatestVersion=true)
        {
            _componentManager = componentManager;
            _useLatestVersion = useLatestVersion;
        }

        public VersionChangeData Show(IProjectComponent projectComponent)
        {
            var componentVersionSelectorControl = new ComponentVersionSelectorControl();
            var vm = new ComponentVersionSelectorControlVM(_componentManager, projectComponent);
            componentVersionSelectorControl.Init(vm);
            // Always reports a change with the constructor's useLatestVersion flag, true by
            // default; SelectedVersion and ComponentContexts come from the freshly initialized
            // view model.
            return new VersionChangeData(true, _useLatestVersion, vm.SelectedVersion, vm.ComponentContexts);
        }
    }
}
