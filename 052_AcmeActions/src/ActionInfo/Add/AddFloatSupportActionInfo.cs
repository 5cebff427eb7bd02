/*
 * Describes the add step for floating point options; AcmeActionBuilder adds it only for cortex-m4
 * or cortex-m7 cores, and only on first configuration.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class AddFloatSupportActionInfo : ComponentActionInfo
    {
        public override string ActionDescription => "Add options for floating point support.";

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetAddFloatSupportActionExecutor(this);
            }
        }

        public override ActionType ActionType => ActionType.Add;
    }
}
