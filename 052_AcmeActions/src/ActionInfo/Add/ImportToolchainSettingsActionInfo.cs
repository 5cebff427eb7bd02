/*
 * Points at one toolchain settings XML file; AcmeActionBuilder creates one for each .xml file in
 * the pack's Toolchain_Settings folder. The description leaves out FilePath, so several of these
 * read the same in a log.
 */
using System;
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class ImportToolchainSettingsActionInfo : ComponentActionInfo
    {
        public string FilePath
        {
            get;
            set;
        }

        public override string ActionDescription
        {
            get
            {
                return String.Format("Importing Toolchain Setttings");
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetImportToolchainSettingsExecutor(this);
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
