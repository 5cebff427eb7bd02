/*
 * Shows the pre-build and post-build commands of the first project configuration in an editor
 * control and writes them back when changes are applied. BindProperties picks that configuration,
 * keeps its properties and hooks the control so that edits raise BuildEventsDataChanged, which
 * marks the page dirty. ApplyChanges copies the two commands back and clears the dirty flag. The
 * control's editor callback opens a dialog that starts with the current command and lists the
 * configuration's properties as $(Name) macros, which can be exported as XML through ExportMacros.
 * When another page changes a property, the commands are read again on the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management.UI;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;
using System.Windows.Forms.Design;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio;
using System.Xml.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class AvrBuildEventsPage : AvrProjectSettingsPage
    {
        #region Fields
        AvrProjectNode projectNode = null;
        AvrProjectConfig projectConfig = null;
        AvrProjectConfigProperties projectConfigProperties = null;
        /// <summary>
        /// Created once with the page and returned by EditorControl, so every bind and apply works
        /// on the same control instance.
        /// </summary>
        AvrBuildEventsControl buildEventsControl = new AvrBuildEventsControl();
        #endregion

        #region Constructor
        public AvrBuildEventsPage()
            : base()
        {
            Name = "Build Events";
        }
        #endregion

        #region Event
        public event EventHandler BuildEventsDataChanged;
        #endregion

        #region Overriden methods

        /// <summary>
        /// Initialize BuildEventsControl with project configuration properties.
        /// </summary>
        protected override void BindProperties()
        {
            // Only the first configuration returned is used. When there is none, the page stays
            // unbound: projectConfigProperties and projectConfig keep their null values, and Bind
            // and GetMacros would fail on them.
            AvrProjectConfig activeConfig = (AvrProjectConfig)this.GetProjectConfigurations().FirstOrDefault();

            if (activeConfig == null)
            {
                return;
            }

            // The project node is needed later to name the default macro export file.
            projectNode = (AvrProjectNode)activeConfig.ProjectMgr;

            SetProjectConfig(activeConfig);

            projectConfigProperties = activeConfig.Properties;

            buildEventsControl.BuildEventsDataChanged += this.RaiseBuildEventsDataChanged;
            // HandleSettingsChange is removed before Bind and added back after it. Any change
            // event raised while Bind fills the control therefore does not mark the page dirty,
            // and repeated binds never leave it subscribed twice.
            this.BuildEventsDataChanged -= HandleSettingsChange;
            this.Bind();
            this.BuildEventsDataChanged += HandleSettingsChange;
            base.BindProperties();
        }

        /// <summary>
        /// When new settings are available, mark as dirty.
        /// </summary>
        private void HandleSettingsChange(object sender, EventArgs e)
        {
            // Reset to false by ApplyChanges once the commands are written back.
            this.IsDirty = true;
        }


        /// <summary>
        /// Bind data to the Control.
        /// </summary>
        public void Bind()
        {
            // Needs projectConfigProperties, which BindProperties sets.
            // ExternalPagePropertyChanged also calls Bind to reload both commands from the
            // configuration.
            buildEventsControl.PreBuildEventCommand = projectConfigProperties.PreBuildEventCommand;
            buildEventsControl.PostBuildEventCommand = projectConfigProperties.PostBuildEventCommand;
            //build and post build events
            buildEventsControl.EditorCallback = this.ShowBuildEventsEditor;
        }

        private void ExportMacros(string fileName)
        {
            // The writer opens the file for overwrite, not append, and is disposed when the export
            // finishes.
            using (StreamWriter streamWriter = new StreamWriter(fileName))
            {
                this.ExportMacros(streamWriter);
            }
        }

        internal void ExportMacros(TextWriter streamWriter)
        {
            IEnumerable<KeyValuePair<string,string>> macros = this.GetMacros();
            // Builds a Macros root with one Macro element per pair. For example, the pair
            // ("$(OutputType)", "Executable") becomes a Macro element whose Name child is
            // $(OutputType) and whose Value child is Executable.
            var document = new XDocument(
                        new XElement("Macros", 
                        from macro in macros
                        select new XElement("Macro",
                            new XElement("Name", macro.Key),
                            new XElement("Value", macro.Value))));
            document.Save(streamWriter);
        }

        private IEnumerable<KeyValuePair<string, string>> GetMacros()
        {
            // Every configuration property is kept except for three output keys. For OutputType,
            // OutputFileName and OutputFileExtension, an entry survives only when its value
            // matches the project-level property, ignoring case; if the project-level value is
            // empty, the break falls through and the entry is kept. For example, with OutputType
            // listed as Executable and as StaticLibrary and a project value of executable, only
            // the Executable entry stays. Keys are then wrapped as $(Key), and Distinct drops
            // pairs whose key and value are both equal.
            return this.projectConfig.GetAllProjectProperties().Where(property =>
            {
                switch (property.Key)
                {
                    case "OutputType":
                        {
                            string outputType = this.projectConfig.ProjectMgr.GetProjectProperty("OutputType");
                            if (!string.IsNullOrEmpty(outputType))
                            {
                                return outputType.Equals(property.Value, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        }

                    case "OutputFileName":
                        {
                            string outputFileName = this.projectConfig.ProjectMgr.GetProjectProperty("OutputFileName");
                            if (!string.IsNullOrEmpty(outputFileName))
                            {
                                return outputFileName.Equals(property.Value, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        }

                    case "OutputFileExtension":
                        {
                            string outputFileExtension = this.projectConfig.ProjectMgr.GetProjectProperty("OutputFileExtension");
                            if (!string.IsNullOrEmpty(outputFileExtension))
                            {
                                return outputFileExtension.Equals(property.Value, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // Reached by the default case and by the three output keys when their
                // project-level value is empty.
                return true;
            }).Select(prop => new KeyValuePair<string,string>("$(" + prop.Key + ")", prop.Value)).Distinct();
        }

        /// <summary>
        /// Apply settings done on BuildEventsControl to the project configuration properties.
        /// </summary>
        private void ApplySettings()
        {
            // Only the two commands are written back; the control holds no other settings for this
            // page.
            projectConfigProperties.PreBuildEventCommand = buildEventsControl.PreBuildEventCommand;
            projectConfigProperties.PostBuildEventCommand = buildEventsControl.PostBuildEventCommand;
        }

        /// <summary>
        /// Raises the BuildEventsDataChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RaiseBuildEventsDataChanged(object sender, EventArgs e)
        {
            // The null check skips raising when nothing is subscribed. The page, not the control,
            // is passed as the sender.
            if (BuildEventsDataChanged != null)
            {
                this.BuildEventsDataChanged(this, new EventArgs());
            }
        }
        public Control EditorControl
        {
            get
            {
                return this.buildEventsControl;
            }
        }
        /// <summary>
        /// Show the editor with with current build events.
        /// </summary>
        /// <param name="currentBuildEventCommand">currentBuildEvent</param>
        /// <returns>Edited build event if user clicks ok else returns currentBuildEvent.</returns>
        private string ShowBuildEventsEditor(string currentBuildEventCommand)
        {
            // Starting with the current command means that cancelling the dialog returns it
            // unchanged.
            string updatedBuildEventCommand = currentBuildEventCommand;

            using (var buildEventEditorDialog = new BuildEventEditorDialog(this.ExportMacros))
            {
                buildEventEditorDialog.BuildEventCommand = currentBuildEventCommand;
                buildEventEditorDialog.FileNameFilter = "XML File|*.xml";
                // The export file name is the project's Name property followed by " Macros", and
                // the filter limits export to XML files.
                buildEventEditorDialog.DefaultExportFileName = this.projectNode.GetProjectProperty("Name") + " Macros";

                // The dialog lists the same filtered macros that ExportMacros writes.
                buildEventEditorDialog.SetMacros(this.GetMacros());

                var uiService = ATServiceProvider.GetService<IUIService, IUIService>();
                // Only an OK result replaces the command. Any other result keeps the value the
                // dialog started with.
                if (uiService.ShowDialog(buildEventEditorDialog) == System.Windows.Forms.DialogResult.OK)
                {
                    updatedBuildEventCommand = buildEventEditorDialog.BuildEventCommand;
                }

                return updatedBuildEventCommand;
            }
        }

        /// <summary>
        /// Bind and apply settings made in BuildEventsControl.
        /// </summary>
        /// <returns>Standard result code.</returns>
        protected override int ApplyChanges()
        {
            // The write-back happens before the dirty flag is cleared, and the method always
            // reports S_OK.
            this.ApplySettings();
            this.IsDirty = false;
            return VSConstants.S_OK;
        }

        protected override System.Windows.Forms.Control GetProjectPropertiesEditorControl()
        {
            return this.EditorControl;
        }

        protected override void ExternalPagePropertyChanged()
        {
            // Dispatcher.Invoke runs the rebind synchronously on the WPF application's dispatcher
            // thread. An exception is reported through the status service as an error with its
            // message, rather than being thrown to the caller.
            System.Windows.Application.Current.Dispatcher.Invoke(new MethodInvoker(() =>
                                                    {
                                                        try
                                                        {
                                                            // Re-binds the pre-build and post-build event commands.
                                                            Bind();
                                                            // Refreshes the build events control.
                                                            this.buildEventsControl.Refresh();
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(21510, StatusSeverity.Error, string.Format("Could not refresh Build Events property page UI. {0}", e.Message), e.InnerException));
                                                        }
                                                    }));
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Sets the project config.
        /// </summary>
        /// <param name="avrProjectConfig">The config properties to set.</param>
        internal void SetProjectConfig(AvrProjectConfig avrProjectConfig)
        {
            // Must be called before GetMacros, which reads projectConfig. BindProperties makes
            // this call.
            projectConfig = avrProjectConfig;
        }
        #endregion
    }
}
