/*
 * Carries one folder to drop from the include search path. ComponentActionGroupInfo derives it
 * from the same value as the matching IncludeActionInfo, so the removal lines up only while both
 * derivations stay identical.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Remove
{
    public class RemoveIncludeActionInfo : ComponentActionInfo
    {
        //For C project the include path is specified as relative to the project folder
        public string IncludeFolderPath { get; set; }

        public override string ActionDescription
        {
            get { return string.Format("Remove folder {0} from include search path", IncludeFolderPath); }
        }
        public override IComponentActionExecutor ActionExecutor
        {
            get { return ComponentActionExecutors.Instance.GetRemoveIncludeActionExecutor(this); }
        }

        public override ActionType ActionType
        {
            get
            {
                return ActionType.Remove;
            }
        }
    }
}
