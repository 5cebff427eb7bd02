/*
 * Public entry point for applying a whole project component to a project: add it, remove it, or
 * modify, which takes both the component to remove and the one to add, each under the same
 * ComponentActionSetting.
 */
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    public interface IProjectActionHandler
    {
        void ExcecuteComponentAdd(Teltarex.VsIde.ObvaFen.LocalComponentManagement.ProjectComponent projectComponent, ComponentActionSetting settings);
        void ExcecuteComponentRemove(Teltarex.VsIde.ObvaFen.LocalComponentManagement.ProjectComponent projectComponent, ComponentActionSetting settings);
        void ExcecuteComponentModify(Teltarex.VsIde.ObvaFen.LocalComponentManagement.ProjectComponent componentToRemove, Teltarex.VsIde.ObvaFen.LocalComponentManagement.ProjectComponent componentToAdd, ComponentActionSetting settings);
    }
}
