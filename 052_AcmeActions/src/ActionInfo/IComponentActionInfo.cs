using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo
{
    /// <summary>
    /// Interface for action information corresponding to each action
    /// </summary>
    public interface IComponentActionInfo
    {
        string ActionDescription { get; }

        /// <summary>
        /// Executor that carries out this action on a project.
        /// </summary>
        IComponentActionExecutor ActionExecutor { get; }

        ActionType ActionType { get; }
    }
}
