/*
 * Describes copying one pack file, such as the first *pdsc or *atstart match. ProjectProperty
 * names the project property that the executor receives alongside this object. FileName is
 * recomputed from FilePath on each read; for example, pack/x.pdsc gives x.pdsc. Its ActionType is
 * None rather than Add.
 */
using System;
using System.IO;
using Acme.Actions.ActionExecutor;

namespace Acme.Actions.ActionInfo.Add
{
    public class FileCopyActionInfo : ComponentActionInfo
    {
        public string FilePath
        {
            get;
            set;
        }

        public String FileName
        {
            get
            {
                return Path.GetFileName(FilePath);
            }
        }

        public string ProjectProperty
        {
            get;
            set;
        }
        
        public override string ActionDescription
        {
            get
            {
                return String.Format("Copying file {0} to .acme folder", FileName);
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetFileCopyActionExecutor(this, ProjectProperty);
            }
        }

        public override ActionType ActionType
        {
            get
            {
                return ActionType.None;
            }
        }
    }
}
