/*
 * Carries a version dialog's outcome to ComponentVersionChangeManager.ChangeVersion: whether
 * anything changed, whether to follow the latest release, the chosen version text and candidate
 * component contexts. A default instance reports no change.
 */
using System.Collections.Generic;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public struct VersionChangeData
    {
        public bool UseLatestVersion;
        public string SelectedVersion;
        public IEnumerable<ComponentContext> ComponentContexts;
        public bool IsVersionChanged;

        public VersionChangeData(bool isVersionChanged, bool useLatestVersion, string selectedVersion, IEnumerable<ComponentContext> componentContexts)
        {
            IsVersionChanged = isVersionChanged;
            UseLatestVersion = useLatestVersion;
            SelectedVersion = selectedVersion;
            ComponentContexts = componentContexts;
        }
    }
}
