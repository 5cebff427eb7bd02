/*
 * Describes setting the UseNewlibNano linker option; AcmeActionBuilder adds it right after the
 * main file removal on first-time configuration, never on reconfiguration.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class UseNewlibActionInfo : ComponentActionInfo
    {
        public override string ActionDescription => "Set the linker option UseNewlibNano";

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetUseNewlibNanoActionExecutor(this);
            }
        }

        public override ActionType ActionType => ActionType.Add;
    }
}
