/*
 * Carries the bare library file name to unlink, computed exactly as for AddLibraryFileActionInfo;
 * for example, lib/gcc/libfoo.a gives libfoo.a. The executor comes from
 * GetRemoveLibraryFileActionExecutor on each read.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Remove
{
    public class RemoveLibraryFileActionInfo : ComponentActionInfo
    {
        public string LibraryName { get; set; }
        public override string ActionDescription
        {
            get
            {
                return string.Format("Remove Library File {0}", LibraryName);
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetRemoveLibraryFileActionExecutor(this);
            }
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
