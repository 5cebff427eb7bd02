namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using ProjectBaseEx;
    using System.Collections.Generic;
    using Microsoft.Build.Construction;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// AVR Dependent File node.
    /// </summary>
    public abstract class AvrDependentFileNode : DependentFileNodeEx
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvrDependentFileNode"/> class.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="element">The element.</param>
        public AvrDependentFileNode(ProjectNode root, Microsoft.VisualStudio.Project.ProjectElement element)
            : base(root, element)
        {
        }
        /// <summary>
        ///  Returns the evaluated value of an item. Removed item/item group conditions.
        /// </summary>
        public string EvaluatedInclude
        {
            // Reads the evaluated include from the MSBuild item, so properties and wildcards are
            // already expanded, unlike the raw Include in the XML.
            get { return this.ItemNode.Item.EvaluatedInclude; }
        }

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>The metadata.</value>
        public ICollection<ProjectMetadataElement> Metadata
        {
            // Returns the live XML metadata collection; changing elements in it edits the project
            // file directly.
            get { return this.ItemNode.Item.Xml.Metadata; }
        }

        /// <summary>
        /// Adds the metadata.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns>M <see cref="ProjectMetadataElement"/></returns>
        public ProjectMetadataElement AddMetadata(string name, string value)
        {
            // Adds an unconditioned element to the item's XML; callers that need a
            // per-configuration value must set Condition on the returned element.
            return this.ItemNode.Item.Xml.AddMetadata(name, value);
        }

        /// <summary>
        /// Determines whether can delete item.
        /// </summary>
        /// <param name="deleteOperation">The delete operation.</param>
        /// <returns>The item cam be deleted.</returns>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // Nothing can be removed or deleted while a build is running or the debugger is
            // active.
            if (!ProjectMgr.BuildInProgress && !DebugMenuCommandManager.IsDebuggingMode())
            {
                // Removing only the project reference is always allowed outside build and debug.
                if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject)
                {
                    return true;
                }

                // A linked file lives outside the project, so deleting it from disk is refused;
                // only removing the reference is offered.
                if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage && IsLink())
                {
                    return false;
                }

                return base.CanDeleteItem(deleteOperation);
            }

            return false;
        }

        /// <summary>
        /// Disables the command in current mode.
        /// </summary>
        /// <param name="commandGroup">The command group.</param>
        /// <param name="command">The command.</param>
        /// <returns>true if command is disabled.</returns>
        protected override bool DisableCmdInCurrentMode(System.Guid commandGroup, uint command)
        {
            // The toolbox refresh command is always disabled for these nodes, whatever the base
            // class would decide.
            if (commandGroup == CommonVsCommandIds.RefreshToolboxCommandId.Guid
                && command == CommonVsCommandIds.RefreshToolboxCommandId.ID)
            {
                return true;
            }
            
            return base.DisableCmdInCurrentMode(commandGroup, command);
        }
    }
}
