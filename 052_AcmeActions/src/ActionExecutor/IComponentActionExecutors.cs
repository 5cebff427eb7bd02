/*
 * Supplies the executor that carries out a given import action.
 */
using Acme.Actions.ActionInfo.Add;

namespace Acme.Actions.ActionExecutor
{
    public interface IComponentActionExecutors
    {
        IComponentActionExecutor GetImportFileExecutor(ImportActionInfo importActionInfo);
    }
}
