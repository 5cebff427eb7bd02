/*
 * Declares lookups of repository components by ComponentQuery, optionally limited to a
 * PackContextList or spread over all pack versions, and the files of a component together with
 * those of its dependent components.
 */
using System.Collections.Generic;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    public interface IRepoComponentHandler
    {
        IComponent GetComponent(ComponentQuery queryattr);
        IComponent GetComponent(ComponentQuery queryattr, PackContextList packContextList);
        IEnumerable<IComponent> GetComponentsFromAllPackVersions(ComponentQuery queryattr);
        IEnumerable<IFile> GetFilesIncludingDependentComponents(IComponent component);
    }
}
