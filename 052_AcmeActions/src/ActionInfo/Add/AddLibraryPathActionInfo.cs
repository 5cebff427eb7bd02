/*
 * Carries one folder for the library search path, built by ComponentActionGroupInfo as ../ plus
 * the library file's directory. It hands itself to GetAddLibraryPathActionExecutor each time
 * ActionExecutor is read.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class AddLibraryPathActionInfo : ComponentActionInfo
    {
        public string LibraryFolderPath { get; set; }

        public override string ActionDescription
        {
            get
            {
                return string.Format("Adding Library Path : {0}", LibraryFolderPath);
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetAddLibraryPathActionExecutor(this);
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
