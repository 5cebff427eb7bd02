using System;
using System.Collections.Generic;
using ObvaFen.Services.Pack;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Handles creation of macro property based on project component information.
    /// </summary>
    public class ProjectComponentMacroHelper
    {
        private AvrProjectNode _projectNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectComponentMacroHelper"/> class.
        /// </summary>
        /// <param name="projectNode">The project node.</param>
        public ProjectComponentMacroHelper(AvrProjectNode projectNode)
        {
            this._projectNode = projectNode;
        }

        /// <summary>
        /// Registers the project component manager events.
        /// </summary>
        /// <param name="manager">IProjectComponentManager.</param>
        public void RegisterProjectComponentManagerEvents(IProjectComponentManager manager)
        {
            // Each registration adds another subscription; calling this twice for one manager
            // makes each change run twice.
            manager.ProjectComponentAdded += new EventHandler<ProjectComponentChangedEventArgs>(this.ProjectComponentAdded);
            manager.ProjectComponentChanged += new EventHandler<ProjectComponentChangedEventArgs>(this.ProjectComponentChanged);
            manager.ProjectComponentRemoved += new EventHandler<ProjectComponentChangedEventArgs>(this.ProjectComponentRemoved);
        }

        /// <summary>
        /// Unregisters the project component manager events.
        /// </summary>
        /// <param name="manager">IProjectComponentManager.</param>
        public void UnRegisterProjectComponentManagerEvents(IProjectComponentManager manager)
        {
            // Removal works with a new delegate instance because delegates compare equal on target
            // and method.
            manager.ProjectComponentAdded -= new EventHandler<ProjectComponentChangedEventArgs>(this.ProjectComponentAdded);
            manager.ProjectComponentChanged -= new EventHandler<ProjectComponentChangedEventArgs>(this.ProjectComponentChanged);
            manager.ProjectComponentRemoved -= new EventHandler<ProjectComponentChangedEventArgs>(this.ProjectComponentRemoved);
        }

        /// <summary>
        /// Resets macro variables for given project components.
        /// </summary>
        /// <param name="components">IProjectComponent.</param>
        public void ResetMacroVariables(IEnumerable<IProjectComponent> components)
        {
            foreach (var component in components)
            {
                var propertyName = GetPropertyName(component);
                string propertyValue = string.Empty;
                // Clears the value rather than removing it, so $(NAME) expands to an empty string
                // after the component is removed.
                this._projectNode.BuildProject.SetGlobalProperty(propertyName, propertyValue);
                // Mirrored into the process environment so tools started by this process see the
                // same value as MSBuild.
                Environment.SetEnvironmentVariable(propertyName, propertyValue, EnvironmentVariableTarget.Process);
            }
        }

        /// <summary>
        /// Sets the macro variables.
        /// </summary>
        /// <param name="components">DP components list.</param>
        public void SetMacroVariables(IEnumerable<IProjectComponent> components)
        {
            foreach (var component in components)
            {
                var propertyName = GetPropertyName(component);
                // The macro points to the folder that holds the pack file, not to the pack file
                // itself.
                string propertyValue = Path.GetDirectoryName(component.PackPath);
                // Global properties apply to the whole project and take precedence over properties
                // of the same name set in the project file.
                this._projectNode.BuildProject.SetGlobalProperty(propertyName, propertyValue);
                Environment.SetEnvironmentVariable(propertyName, propertyValue, EnvironmentVariableTarget.Process);
            }
        }

        /// <summary>
        /// Sets the macro variables of the added project components. (CClass_CGroup_ROOT)
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ProjectComponentAdded(object sender, ProjectComponentChangedEventArgs e)
        {
            this.SetMacroVariables(e.ProjectComponents);
        }

        /// <summary>
        /// Resets the macro variables of the removed project components.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ProjectComponentRemoved(object sender, ProjectComponentChangedEventArgs e)
        {
            this.ResetMacroVariables(e.ProjectComponents);
        }

        /// <summary>
        /// Sets the macro variables of the changed project components.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ProjectComponentChanged(object sender, ProjectComponentChangedEventArgs e)
        {
            this.SetMacroVariables(e.ProjectComponents);
        }

        /// <summary>
        /// Gets macro property name form project component.
        /// </summary>
        /// <param name="component">The project component.</param>
        /// <returns>property name</returns>
        private static string GetPropertyName(IProjectComponent component)
        {
            //// Macro variable name "CCLASS_CGROUP_ROOT"
            return (component.CClass + "_" + component.CGroup + "_ROOT").ToUpperInvariant();
        }
    }
}
