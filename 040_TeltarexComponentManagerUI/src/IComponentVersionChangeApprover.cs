/*
 * Defines how a caller asks for approval of version changes to project components, optionally also
 * receiving the selected component contexts.
 */
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using System.Collections.Generic;

namespace Teltarex.ComponentManagerUI
{
    public interface IComponentVersionChangeApprover
    {
        bool Approve(IEnumerable<IProjectComponent> projectComponents, IProjectHandle projectHandle);

        bool Approve(IEnumerable<IProjectComponent> projectComponents, IProjectHandle projectHandle, out List<ComponentContext> selectedCompsPackContext);
    }
}
