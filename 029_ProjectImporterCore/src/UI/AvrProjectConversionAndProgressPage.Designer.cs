using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectImporter.Core.UI
{
    public partial class AvrProjectConversionAndProgressPage : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel panelBottom;
        private Panel panelProgress;
        private Panel panelProgressInner;
        private Label labelProgressStatus;
        private ProgressBar progressBar;
        private Panel panel1;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.treeView = new ProjectImporter.Core.UI.DoubleBufferedTreeView();
            this.panelProgress = new System.Windows.Forms.Panel();
            this.panelProgressInner = new System.Windows.Forms.Panel();
            this.labelProgressStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.checkBoxShowConversionLog = new System.Windows.Forms.CheckBox();
            this.panelBottom.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelProgress.SuspendLayout();
            this.panelProgressInner.SuspendLayout();
            this.SuspendLayout();

            //
            // panelBottom
            //
            this.panelBottom.Controls.Add(this.panel1);
            this.panelBottom.Controls.Add(this.panelProgress);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBottom.Location = new System.Drawing.Point(0, 0);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(369, 348);
            this.panelBottom.TabIndex = 5;
            //
            // panel1
            //
            this.panel1.Controls.Add(this.treeView);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(369, 254);
            this.panel1.TabIndex = 4;
            //
            // treeView
            //
            this.treeView.CurrentNode = null;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(369, 254);
            this.treeView.TabIndex = 0;
            //
            // panelProgress
            //
            this.panelProgress.Controls.Add(this.checkBoxShowConversionLog);
            this.panelProgress.Controls.Add(this.panelProgressInner);
            this.panelProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelProgress.Location = new System.Drawing.Point(0, 254);
            this.panelProgress.Name = "panelProgress";
            this.panelProgress.Size = new System.Drawing.Size(369, 94);
            this.panelProgress.TabIndex = 1;
            //
            // panelProgressInner
            //
            this.panelProgressInner.Controls.Add(this.labelProgressStatus);
            this.panelProgressInner.Controls.Add(this.progressBar);
            this.panelProgressInner.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelProgressInner.Location = new System.Drawing.Point(0, 37);
            this.panelProgressInner.Name = "panelProgressInner";
            this.panelProgressInner.Size = new System.Drawing.Size(369, 57);
            this.panelProgressInner.TabIndex = 1;
            //
            // labelProgressStatus
            //
            this.labelProgressStatus.AutoSize = true;
            this.labelProgressStatus.Location = new System.Drawing.Point(3, 18);
            this.labelProgressStatus.Name = "labelProgressStatus";
            this.labelProgressStatus.Size = new System.Drawing.Size(0, 13);
            this.labelProgressStatus.TabIndex = 1;
            //
            // progressBar
            //
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 34);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(369, 23);
            this.progressBar.TabIndex = 0;
            //
            // printDialog1
            //
            this.printDialog1.AllowSelection = true;
            this.printDialog1.AllowSomePages = true;
            this.printDialog1.UseEXDialog = true;
            //
            // checkBoxShowConversionLog
            //
            this.checkBoxShowConversionLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxShowConversionLog.AutoSize = true;
            this.checkBoxShowConversionLog.Location = new System.Drawing.Point(127, 14);
            this.checkBoxShowConversionLog.Name = "checkBoxShowConversionLog";
            this.checkBoxShowConversionLog.Size = new System.Drawing.Size(239, 17);
            this.checkBoxShowConversionLog.TabIndex = 2;
            this.checkBoxShowConversionLog.Text = "&Show conversion log after this page is closed";
            this.checkBoxShowConversionLog.UseVisualStyleBackColor = true;
            //
            // AvrProjectConversionAndProgressPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBottom);
            this.Name = "AvrProjectConversionAndProgressPage";
            this.Size = new System.Drawing.Size(369, 348);
            this.panelBottom.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelProgress.ResumeLayout(false);
            this.panelProgress.PerformLayout();
            this.panelProgressInner.ResumeLayout(false);
            this.panelProgressInner.PerformLayout();
            this.ResumeLayout(false);

            #endregion

        }
    }
}
