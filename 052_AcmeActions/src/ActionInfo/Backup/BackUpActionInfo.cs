/*
 * Describes backing up one modified file, and AcmeActionBuilder creates one per ModifiedFileItem.
 * ModifiedFileItem must be set before ActionDescription is read, because the description
 * dereferences its Name. The Backup type separates these from add and remove steps.
 */
using Acme.Actions.ActionExecutor;
using Acme.DataModel.Model;

namespace Acme.Actions.ActionInfo.Backup
{
    public class BackUpActionInfo : ComponentActionInfo
    {

        public override string ActionDescription
        {
            get
            {
                return string.Format("Back Up for file {0}", ModifiedFileItem.Name);
            }
        }

        public ModifiedFileItem ModifiedFileItem { get; set; }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetBackUpActionExecutor(this);
            }
        }

        public override ActionType ActionType
        {
            get
            {
                return ActionType.Backup;
            }
        }

    }
}
