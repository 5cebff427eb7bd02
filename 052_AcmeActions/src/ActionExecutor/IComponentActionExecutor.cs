/*
 * Contract for an action that applies its change to a passed project object.
 */
using EnvDTE;

namespace Acme.Actions.ActionExecutor
{
    public interface IComponentActionExecutor
    {
        void Execute(object project);
    }
}
