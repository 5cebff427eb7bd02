/*
 * Defines showing version choices for one component, returning change data.
 */
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public interface IGuiComponentVersionDisplayManager
    {
        VersionChangeData Show(IProjectComponent projectComponent);
    }
}
