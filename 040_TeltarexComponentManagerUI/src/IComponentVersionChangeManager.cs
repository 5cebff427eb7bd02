/*
 * Defines a version change request for one project component.
 */
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public interface IComponentVersionChangeManager
    {
        bool ChangeVersion(IProjectComponent projectComponent);
    }
}
