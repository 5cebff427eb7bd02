/*
 * Describes removing the project's default main file. It carries no data, and AcmeActionBuilder
 * puts it first in the add list, on first-time configuration only.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Remove
{
    public class RemoveMainFileActionInfo : ComponentActionInfo
    {
        public override string ActionDescription => string.Format("Removing default main file");

        /// <inheritdoc />
        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetRemoveMainFileExecutor(this);
            }
        }

        /// <inheritdoc />
        public override ActionType ActionType
        {
            get
            {
                return ActionType.Remove;
            }
        }
    }
}
