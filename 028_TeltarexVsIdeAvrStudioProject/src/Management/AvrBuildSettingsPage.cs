/*
 * Base class for the Build property page, which binds the first project configuration's external
 * makefile settings, build and clean targets, output file and output type into a control.
 * Subclasses supply the build artifact that the control displays. BindProperties calls Initialize
 * and then Bind. Afterwards, each control change is written straight into the configuration
 * properties and raises BuildDataChanged, which notifies other pages and marks this page dirty.
 * ApplyChanges copies the output file and type again and then validates the file name.
 */
using System;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Utility;
using Microsoft.VisualStudio;
using System.Windows.Forms;
//using IAsConfigItem = Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage.IAsConfigItem;


namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public abstract class AvrBuildSettingsPage : AvrProjectSettingsPage
    {
        public event EventHandler BuildDataChanged;

        /// <summary>
        /// Set by Initialize. Bind, CanApplyChanges and the control change handler all assume it is
        /// not null.
        /// </summary>
        private AvrProjectConfig projectConfig = null;

        protected abstract IAsBuildArtifact GetCurrentBuildArtifact();
        
        readonly AvrBuildSettingsPageControl _buildSettingsPageCtrl = new AvrBuildSettingsPageControl();

        public AvrBuildSettingsPage()
            : base()
        {
            Name = "Build";    
        }

        protected override Control GetProjectPropertiesEditorControl()
        {
            return GetEditorControl();
        }
        /// <summary>
        /// Initialize BuildSettingsPageControl with project configuration properties.
        /// </summary>
        protected override void BindProperties()
        {
            // When there is no configuration, nothing is initialized and projectConfig stays null.
            AvrProjectConfig activeConfig = (AvrProjectConfig)this.GetProjectConfigurations().FirstOrDefault();
            
            if (activeConfig == null)
            {
                return;
            }

            this.Initialize((AvrProjectNode)this.ProjectMgr, activeConfig);
            // The page's own handler is detached while Bind fills the control, so that binding
            // does not mark the page dirty. IsDirty is then reset so that a fresh bind starts
            // clean.
            BuildDataChanged -= _avrBuildSettingsPage_BuildDataChanged;
            this.Bind();
            BuildDataChanged += _avrBuildSettingsPage_BuildDataChanged;
            IsDirty = false;
            base.BindProperties();
        }

        public void Initialize(AvrProjectNode projectNode, AvrProjectConfig projectConfig)
        {
            // The control's ProjectPath receives the project's SolutionDir property value.
            _buildSettingsPageCtrl.ProjectPath = projectNode.GetProjectProperty("SolutionDir");
            // An empty OutputType is filled from the project-level property, or "Executable" if
            // that is also empty. The control therefore never binds an empty output type.
            if (string.IsNullOrEmpty(projectConfig.Properties.OutputType))
            {
                projectConfig.Properties.OutputType = this.GetOutputType(projectNode);
            }

            _buildSettingsPageCtrl.BuildArtifact = this.GetCurrentBuildArtifact();
            this.projectConfig = projectConfig;
        }

        public void Bind()
        {
            // The control handler is detached while the fields are filled, so the values being
            // loaded are not written straight back. It is attached again after the last field.
            _buildSettingsPageCtrl.BuildDataChanged -= this._buildSettingsPageCtrl_BuildDataChanged;

            var projectProperties = this.projectConfig.Properties;

            _buildSettingsPageCtrl.ExternalMakeFilePath = projectProperties.ExternalMakeFilePath;
            _buildSettingsPageCtrl.UsesExternalMakeFile = projectProperties.UsesExternalMakeFile;
            _buildSettingsPageCtrl.BuildTarget = projectProperties.BuildTarget;
            _buildSettingsPageCtrl.CleanTarget = projectProperties.CleanTarget;
            _buildSettingsPageCtrl.ReferenceOutputFileName = projectProperties.OutputFile;
            _buildSettingsPageCtrl.OutputFile = projectProperties.OutputFile;
            _buildSettingsPageCtrl.OutputType = projectProperties.OutputType;

            _buildSettingsPageCtrl.BuildDataChanged += this._buildSettingsPageCtrl_BuildDataChanged;
        }

        public AvrBuildSettingsPageControl GetEditorControl()
        {
            return _buildSettingsPageCtrl;
        }

        public bool CanApplyChanges()
        {
            // Returns false only when an external makefile is used and its path is empty or
            // whitespace. For example, UsesExternalMakeFile true with a path of "  " returns
            // false, while UsesExternalMakeFile false always returns true.
            return !projectConfig.Properties.UsesExternalMakeFile || !string.IsNullOrWhiteSpace(projectConfig.Properties.ExternalMakeFilePath);
        }

        /// <summary>Apply properties to the project.</summary>
        /// <returns>VSConstants.S_OK if applied, otherwise error code to indicate why failure.</returns>
        protected override int ApplyChanges()
        {
            // The first configuration is fetched again here instead of using the stored
            // projectConfig. E_FAIL is returned when none exists.
            AvrProjectConfig activeConfig = this.GetCurrentProjectConfig();

            if (activeConfig == null)
            {
                return VSConstants.E_FAIL;
            }

            activeConfig.Properties.OutputFile = this.GetEditorControl().OutputFile;
            activeConfig.Properties.OutputType = this.GetEditorControl().OutputType;

            // Validation runs after the output values have been copied into the configuration.
            _buildSettingsPageCtrl.ValidateFileName();

            IsDirty = false;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the project config.
        /// </summary>
        /// <returns>The project config, or null if there is none.</returns>
        private AvrProjectConfig GetCurrentProjectConfig()
        {
            return (AvrProjectConfig)GetProjectConfigurations().FirstOrDefault();
        }

        /// <summary>
        /// Applies the UI data to the project config.
        /// </summary>
        /// <param name="sender">An object that raised the event.</param>
        /// <param name="e">The event args.</param>
        private void _buildSettingsPageCtrl_BuildDataChanged(object sender, EventArgs e)
        {
            var projectProperties = projectConfig.Properties;
            // Every control field is written immediately, so the configuration changes while the
            // user edits, before Apply is pressed.
            projectProperties.UsesExternalMakeFile = this._buildSettingsPageCtrl.UsesExternalMakeFile;
            projectProperties.ExternalMakeFilePath = this._buildSettingsPageCtrl.ExternalMakeFilePath;
            projectProperties.BuildTarget = this._buildSettingsPageCtrl.BuildTarget;
            projectProperties.CleanTarget = this._buildSettingsPageCtrl.CleanTarget;
            projectProperties.OutputFile = this._buildSettingsPageCtrl.OutputFile;
            projectProperties.OutputType = this._buildSettingsPageCtrl.OutputType;

            // The event is raised only after the properties are updated, so listeners see the new
            // values.
            if (this.BuildDataChanged != null)
            {
                this.BuildDataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the output type for the project.
        /// </summary>
        /// <param name="projectNode">The project node.</param>
        /// <returns>The output type.</returns>
        private string GetOutputType(AvrProjectNode projectNode)
        {
            string oplValue = projectNode.GetProjectProperty("OutputType");

            // When the project has no value, "Executable" is returned as the default.
            if (String.IsNullOrEmpty(oplValue))
            {
                // Guarantees that GetOutputType never returns null or empty.
                oplValue = "Executable";
            }

            return oplValue;
        }

        /// <summary>
        /// Treats a data changed event from the wrapped UI.
        /// </summary>
        /// <param name="sender">An object that raised the event.</param>
        /// <param name="e">Event args.</param>
        private void _avrBuildSettingsPage_BuildDataChanged(object sender, EventArgs e)
        {
            // Other pages are notified before this page marks itself dirty.
            NotifyOtherPages();
            IsDirty = true;
        }
    }
}
