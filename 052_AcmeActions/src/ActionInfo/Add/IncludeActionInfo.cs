/*
 * Carries one folder to add to the include search path. It is created for config folders, Include
 * entries, library source paths and the RTE_Components.h folder. Its executor is fetched from
 * ComponentActionExecutors.Instance on every read.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class IncludeActionInfo : ComponentActionInfo
    {
        //For C project the include path is specified as relative to the project folder
        public string IncludeFolderPath { get; set; }

        public override string ActionDescription
        {
            get { return string.Format("Add Folder : {0} to include search path", IncludeFolderPath); }
        }
        public override IComponentActionExecutor ActionExecutor
        {
            get { return ComponentActionExecutors.Instance.GetIncludeFileExecutor(this); }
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
