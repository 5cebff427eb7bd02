/*
 * Returns a preset version choice instead of asking the user. The selector and view model are
 * built and initialized but not shown, and the result carries the version and contexts given to
 * the constructor.
 */
using System.Collections.Generic;
using Teltarex.ComponentManagerUI.View;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public class SpecificComponentVersionDisplayManager : IGuiComponentVersionDisplayManager
    {

        private readonly IProjectComponentManager _componentManager;
        private bool _useLatestVersion;
        /// <summary>
        /// The constructor always overwrites this initializer with its argument, which may be null.
        /// </summary>
        private string _selectedVersion = "1.0.0";
        private IEnumerable<ComponentContext> _contexts;

        public SpecificComponentVersionDisplayManager(IProjectComponentManager componentManager, string selectedVersion, IEnumerable<ComponentContext> contexts )
        {
            _componentManager = componentManager;
            _selectedVersion = selectedVersion;
            _contexts = contexts;
        }

        public VersionChangeData Show(IProjectComponent projectComponent)
        {
            var componentVersionSelectorControl = new ComponentVersionSelectorControl();
            var vm = new ComponentVersionSelectorControlVM(_componentManager, projectComponent);
            componentVersionSelectorControl.Init(vm);
            // _useLatestVersion is never assigned, so it stays false and the result always
            // requests a fixed version with IsVersionChanged true.
            return new VersionChangeData(true, _useLatestVersion, _selectedVersion, _contexts);
        }
    }
}
