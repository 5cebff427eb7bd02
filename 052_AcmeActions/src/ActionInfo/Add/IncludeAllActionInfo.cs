/*
 * Carries a list of include folders for a single action, and its executor comes from
 * GetIncludeAllFileExecutor each time ActionExecutor is read. IncludeFolderPaths must be set
 * before ActionDescription is read, because the description calls ToString on it.
 */
using System.Collections.Generic;
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class IncludeAllActionInfo : ComponentActionInfo
    {
        public List<string> IncludeFolderPaths { get; set; }

        public override string ActionDescription
        {
            get
            {
                return string.Format("Add all Folder : {0} to include search path", IncludeFolderPaths.ToString());
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetIncludeAllFileExecutor(this);
            }
        }

        public override ActionType ActionType
        {
            get
            {
                return ActionType.Add;
            }
        }
    }
}
