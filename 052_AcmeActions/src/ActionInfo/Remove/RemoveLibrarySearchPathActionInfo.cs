/*
 * Carries one folder to drop from the library search path, derived as ../ plus the library file's
 * directory, which is the same value AddLibraryPathActionInfo receives. Its executor getter is
 * GetRemoveLibraryPathActionExecutor.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Remove
{
    public class RemoveLibrarySearchPathActionInfo : ComponentActionInfo
    {
        public string LibrarySearchFolderPath { get; set; }
        public override string ActionDescription
        {
            get {
                return string.Format("Remove Library search path {0} ", LibrarySearchFolderPath);
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetRemoveLibraryPathActionExecutor(this);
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
