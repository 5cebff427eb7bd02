/*
 * Base for all action infos: each subclass supplies a description, an executor and a type, while
 * Log stays null until it is assigned.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo
{
    public abstract class ComponentActionInfo : IComponentActionInfo
    {
        public ComponentActionLogInfo Log { get; set; }
        public abstract string ActionDescription { get; }

        public abstract IComponentActionExecutor ActionExecutor { get; }

        public abstract ActionType ActionType { get; }
    }
}
