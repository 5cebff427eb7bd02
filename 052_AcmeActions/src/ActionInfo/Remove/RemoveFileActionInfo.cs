/*
 * Describes removing one AcmeFile from the project; it is built for non-template sources, headers
 * and libraries. Two removals are equal when both Src and Name match, regardless of category.
 * AcmeFile must be set before ActionDescription or Equals is used, because both dereference it.
 */
using System;
using Acme.Actions.ActionExecutor;
using Acme.DataModel.Model;

namespace Acme.Actions.ActionInfo.Remove
{
    public class RemoveFileActionInfo : ComponentActionInfo, IEquatable<RemoveFileActionInfo>
    {
        public override string ActionDescription
        {
            get
            {
                return string.Format("Remove operation for file {0}", AcmeFile.Name);
            }
        }

        public AcmeFile AcmeFile { get; set; }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetRemoveFileExecutor(this);
            }
        }

        public override ActionType ActionType
        {
            get
            {
                return ActionType.Remove;
            }
        }

        public bool Equals(RemoveFileActionInfo other)
        {
            return this.AcmeFile.Src == other.AcmeFile.Src && this.AcmeFile.Name == other.AcmeFile.Name;
        }

    }
}
