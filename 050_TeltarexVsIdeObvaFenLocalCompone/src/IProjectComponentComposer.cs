/*
 * Declares one operation that builds a ProjectComponent from an IComponent.
 */
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    public interface IProjectComponentComposer
    {
        ProjectComponent Compose(IComponent component);
    }
}
