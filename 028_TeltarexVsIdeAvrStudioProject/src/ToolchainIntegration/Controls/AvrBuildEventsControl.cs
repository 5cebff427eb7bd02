/*
 * A WinForms property page that edits a project's pre-build and post-build command lines in two
 * multiline text boxes, exposed through PreBuildEventCommand and PostBuildEventCommand. Whenever
 * either box's text changes, the control raises BuildEventsDataChanged. That covers typing,
 * assignment through the properties, and text returned by the editor callback. Each Edit button
 * sends the matching box's current text to EditorCallback and writes the result back. On Load a
 * WPF configuration manager bar is added at the top, next to the status bar whose message
 * EnableStatusControl toggles. F1 opens the build events help topic.
 */
using System;
using System.Windows.Forms;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.UI;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    public class AvrBuildEventsControl : UserControl, IProjectPropertiesStatus
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelPostbuildEvent = new System.Windows.Forms.Label();
            this.textBoxPostBuildEvent = new System.Windows.Forms.TextBox();
            this.labelPrebuildEvent = new System.Windows.Forms.Label();
            this.textBoxPreBuildEvent = new System.Windows.Forms.TextBox();
            this.buttonEditPrebuild = new System.Windows.Forms.Button();
            this.buttonEditPostBuild = new System.Windows.Forms.Button();
            this.elementHostForStatus = new System.Windows.Forms.Integration.ElementHost();
            this.statusControl = new ProjectPropertiesChangeStatusControl();
            this.SuspendLayout();
            // 
            // labelPostbuildEvent
            // 
            this.labelPostbuildEvent.AutoSize = true;
            this.labelPostbuildEvent.Location = new System.Drawing.Point(11, 173);
            this.labelPostbuildEvent.Name = "labelPostbuildEvent";
            this.labelPostbuildEvent.Size = new System.Drawing.Size(154, 13);
            this.labelPostbuildEvent.TabIndex = 17;
            this.labelPostbuildEvent.Text = "Post-build event command line:";
            // 
            // textBoxPostBuildEvent
            // 
            this.textBoxPostBuildEvent.Location = new System.Drawing.Point(12, 190);
            this.textBoxPostBuildEvent.Multiline = true;
            this.textBoxPostBuildEvent.Name = "textBoxPostBuildEvent";
            this.textBoxPostBuildEvent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxPostBuildEvent.Size = new System.Drawing.Size(526, 85);
            this.textBoxPostBuildEvent.TabIndex = 16;
            this.textBoxPostBuildEvent.TextChanged += new System.EventHandler(this.textBoxPostbuildEvent_TextChanged);
            // 
            // labelPrebuildEvent
            // 
            this.labelPrebuildEvent.AutoSize = true;
            this.labelPrebuildEvent.Location = new System.Drawing.Point(11, 38);
            this.labelPrebuildEvent.Name = "labelPrebuildEvent";
            this.labelPrebuildEvent.Size = new System.Drawing.Size(149, 13);
            this.labelPrebuildEvent.TabIndex = 15;
            this.labelPrebuildEvent.Text = "Pre-build event command line:";
            // 
            // textBoxPreBuildEvent
            // 
            this.textBoxPreBuildEvent.Location = new System.Drawing.Point(14, 55);
            this.textBoxPreBuildEvent.Multiline = true;
            this.textBoxPreBuildEvent.Name = "textBoxPreBuildEvent";
            this.textBoxPreBuildEvent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxPreBuildEvent.Size = new System.Drawing.Size(526, 85);
            this.textBoxPreBuildEvent.TabIndex = 14;
            this.textBoxPreBuildEvent.TextChanged += new System.EventHandler(this.textBoxPrebuildEvent_TextChanged);
            // 
            // buttonEditPrebuild
            // 
            this.buttonEditPrebuild.Location = new System.Drawing.Point(432, 146);
            this.buttonEditPrebuild.Name = "buttonEditPrebuild";
            this.buttonEditPrebuild.Size = new System.Drawing.Size(105, 23);
            this.buttonEditPrebuild.TabIndex = 18;
            this.buttonEditPrebuild.Text = "Edit P&re-build ...";
            this.buttonEditPrebuild.UseVisualStyleBackColor = true;
            this.buttonEditPrebuild.Click += new System.EventHandler(this.buttonEditPrebuild_Click);
            // 
            // buttonEditPostBuild
            // 
            this.buttonEditPostBuild.Location = new System.Drawing.Point(432, 281);
            this.buttonEditPostBuild.Name = "buttonEditPostBuild";
            this.buttonEditPostBuild.Size = new System.Drawing.Size(105, 23);
            this.buttonEditPostBuild.TabIndex = 19;
            this.buttonEditPostBuild.Text = "Edit P&ost-build ...";
            this.buttonEditPostBuild.UseVisualStyleBackColor = true;
            this.buttonEditPostBuild.Click += new System.EventHandler(this.buttonEditPostBuild_Click);
            // 
            // elementHostForStatus
            // 
            this.elementHostForStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.elementHostForStatus.Location = new System.Drawing.Point(0, 0);
            this.elementHostForStatus.Name = "elementHostForStatus";
            this.elementHostForStatus.Size = new System.Drawing.Size(607, 18);
            this.elementHostForStatus.TabIndex = 0;
            this.elementHostForStatus.Child = statusControl;
            // 
            // AvrBuildEventsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.elementHostForStatus);
            this.Controls.Add(this.buttonEditPostBuild);
            this.Controls.Add(this.buttonEditPrebuild);
            this.Controls.Add(this.labelPostbuildEvent);
            this.Controls.Add(this.textBoxPostBuildEvent);
            this.Controls.Add(this.labelPrebuildEvent);
            this.Controls.Add(this.textBoxPreBuildEvent);
            this.Name = "AvrBuildEventsControl";
            this.Size = new System.Drawing.Size(607, 537);
            this.Load += new System.EventHandler(this.AvrBuildEventsControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public AvrBuildEventsControl()
        {
            // To temporarily ignore memory pressure problems that occur when launching the Project Settings dialog
            using (new MemoryPressureReliever())
            {
                this.InitializeComponent();
            }
        }

        #region private variables
        private System.Windows.Forms.Integration.ElementHost _configManagerctrlHost;
        private ConfigurationManagerFromPropertiesControl _configManagerControl = null;
        #endregion private variables

        /// <summary>
        /// Passing true shows the resource message saying the properties are disabled. Passing
        /// false empties the text and hides the control; WPF Hidden still reserves its 18-pixel
        /// strip in the layout.
        /// </summary>
        public void EnableStatusControl(bool status)
        {
            if (status)
            {
                this.statusControl.statusText.Text = Teltarex.VsIde.AvrStudio.Project.Management.LocalResources.Resources.ProjectPropertiesDisabledStatus;
                this.statusControl.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.statusControl.statusText.Text = "";
                this.statusControl.Visibility = System.Windows.Visibility.Hidden;
            }            
        }

        #region implemented interfaces
        public string PreBuildEventCommand
        {
            get
            {
                return this.textBoxPreBuildEvent.Text;
            }
            set
            {
                this.textBoxPreBuildEvent.Text = value;
            }
        }

        public string PostBuildEventCommand
        {
            get
            {
                return this.textBoxPostBuildEvent.Text;
            }
            set
            {
                this.textBoxPostBuildEvent.Text = value;
            }
        }

        /// <summary>
        /// Receives the current command text and returns the replacement text. It must be assigned
        /// before either Edit button is clicked, because ShowBuildEventEditor calls it directly.
        /// </summary>
        public Func<string, string> EditorCallback { get; set; }

        #endregion implemented interfaces

        #region event handlers

        private void textBoxPrebuildEvent_TextChanged(object sender, EventArgs e)
        {
            RaiseBuildEventsDataChanged();
        }

        private void RaiseBuildEventsDataChanged()
        {
            // With no subscribers the change is simply dropped.
            if (BuildEventsDataChanged != null)
            {
                BuildEventsDataChanged(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> BuildEventsDataChanged;

        private void textBoxPostbuildEvent_TextChanged(object sender, EventArgs e)
        {
            RaiseBuildEventsDataChanged();
        }

        private void buttonEditPrebuild_Click(object sender, EventArgs e)
        {
            this.ShowBuildEventEditor(this.textBoxPreBuildEvent);
        }

        private void buttonEditPostBuild_Click(object sender, EventArgs e)
        {
            this.ShowBuildEventEditor(this.textBoxPostBuildEvent);
        }
        private void ShowBuildEventEditor(System.Windows.Forms.TextBox textBox)
        {
            // Whatever the callback returns replaces the box's text, so an edit that changes the
            // text reaches subscribers through TextChanged.
            textBox.Text = EditorCallback(textBox.Text);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks F1 as handled, so the base class never processes the key.
            if (keyData == Keys.F1)
            {
                ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Project.BuildEvents");                
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void AvrBuildEventsControl_Load(object sender, EventArgs e)
        {
            // To temporarily ignore memory pressure problems that occur when launching the Project Settings dialog
            using (new MemoryPressureReliever())
            {
                // The configuration manager bar is built at Load rather than in
                // InitializeComponent. It is docked Top at 18 pixels like the status host, and the
                // two strips take 36 pixels, just above the pre-build label at y=38.
                _configManagerctrlHost = new System.Windows.Forms.Integration.ElementHost()
                {
                    Dock = System.Windows.Forms.DockStyle.Top,
                    Height = 18
                };
                this.Controls.Add(_configManagerctrlHost);
                _configManagerControl = new ConfigurationManagerFromPropertiesControl();
                this._configManagerControl.InitializeComponent();
                _configManagerctrlHost.Child = _configManagerControl;
            }
        }
        #endregion event handlers

        private System.Windows.Forms.Label labelPostbuildEvent;
        private System.Windows.Forms.TextBox textBoxPostBuildEvent;
        private System.Windows.Forms.Label labelPrebuildEvent;
        private System.Windows.Forms.TextBox textBoxPreBuildEvent;
        private System.Windows.Forms.Button buttonEditPrebuild;
        private System.Windows.Forms.Button buttonEditPostBuild;
        private System.Windows.Forms.Integration.ElementHost elementHostForStatus;
        private ProjectPropertiesChangeStatusControl statusControl;
    }
}
