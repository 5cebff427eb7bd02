/*
 * Carries the bare name of a library file, such as libfoo.a from lib/gcc/libfoo.a, and hands
 * itself to GetAddLibraryFileExecutor. The description embeds LibraryName, so an unset name
 * formats as empty text.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class AddLibraryFileActionInfo : ComponentActionInfo
    {
        public string LibraryName { get; set; }
        public override string ActionDescription
        {
            get
            {
                return string.Format("Importing Library File : {0}", LibraryName);
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetAddLibraryFileExecutor(this);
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
