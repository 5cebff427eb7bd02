/*
 * Carries a list of include folders to remove in one action. Its executor comes from
 * GetRemoveIncludeAllActionExecutor on every read of ActionExecutor, and its type is Remove.
 */
using System.Collections.Generic;
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Remove
{
    public class RemoveIncludeAllActionInfo : ComponentActionInfo
    {
        //For C project the include path is specified as relative to the project folder
        public List<string> IncludeFolderPaths { get; set; }

        public override string ActionDescription
        {
            get { return string.Format("Remove folder {0} from include search path", IncludeFolderPaths); }
        }
        public override IComponentActionExecutor ActionExecutor
        {
            get { return ComponentActionExecutors.Instance.GetRemoveIncludeAllActionExecutor(this); }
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
