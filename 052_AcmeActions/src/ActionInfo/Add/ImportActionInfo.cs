/*
 * Describes importing one AcmeFile into the project. SourcePath is the file's OriginalFilePath and
 * DestinationPath is its Name; both are read through File on every access, so File must be set
 * first. Two imports are equal when Name and Category match, whatever their OriginalFilePath, so
 * the same header taken from two packs compares equal.
 */
using System;
using Acme.Actions.ActionExecutor;
using Acme.DataModel.Model;

namespace Acme.Actions.ActionInfo.Add
{
    public class ImportActionInfo : ComponentActionInfo, IEquatable<ImportActionInfo>
    {
        public override string ActionDescription
        {
            get
            {
                return string.Format("Import File : {0}", File.Name);
            }
        }

        public override IComponentActionExecutor ActionExecutor
        {
            get
            {
                return ComponentActionExecutors.Instance.GetImportFileExecutor(this);
            }
        }

        public override ActionType ActionType
        {
            get
            {
                return ActionType.Add;
            }
        }

        public AcmeFile File { get; set; }
        public string SourcePath
        {
            get
            {
                return File.OriginalFilePath;
            }
        }

        public string DestinationPath
        {
            get
            {
                return File.Name;
            }
        }

        public bool SetBuildAction { get; set; }

        public bool Equals(ImportActionInfo other)
        {
            return this.File.Name == other.File.Name && this.File.Category == other.File.Category;
        }
    }
}
