/*
 * Holds the combined RTE_Components.h text gathered from all components, fixed at construction by
 * a private setter, and passes itself to GetRetComponentDotHInfoExecutor. AcmeActionBuilder
 * creates one only when that text is not blank.
 */
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class AddRteComponentsDotHInfo: ComponentActionInfo
    {
        public AddRteComponentsDotHInfo(string rteContentFromComponent)
        {
            RteContentFromComponent = rteContentFromComponent;
        }

        public string RteContentFromComponent { get; private set; }

        public override string ActionDescription
        {
            get
            {
                return "Adding File RTE_Components.h";
            }
        }

        public override IComponentActionExecutor ActionExecutor => ComponentActionExecutors.Instance
            .GetRetComponentDotHInfoExecutor(this);

        public override ActionType ActionType => ActionType.Add;
    }
}
