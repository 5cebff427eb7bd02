namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
    public class WindowsFormElements : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public WindowsFormElements()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Return the tools Image list for 40 X 40 Images
        /// </summary>
        /// <returns>Tools image list of size 40 X 40</returns>
        public System.Windows.Forms.ImageList ToolsImageList40X40()
        {
            return this.toolsImageList40_40;
        }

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsFormElements));
            this.toolsImageList40_40 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // toolsImageList40_40
            // 
            this.toolsImageList40_40.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolsImageList40_40.ImageStream")));
            this.toolsImageList40_40.TransparentColor = System.Drawing.Color.Transparent;
            this.toolsImageList40_40.Images.SetKeyName(0, "simulator.bmp");
            this.toolsImageList40_40.Images.SetKeyName(1, "avr_one.bmp");
            this.toolsImageList40_40.Images.SetKeyName(2, "jtagice_mkii.bmp");
            this.toolsImageList40_40.Images.SetKeyName(3, "avr_dragon.bmp");
            this.toolsImageList40_40.Images.SetKeyName(4, "stk600.bmp");
            this.toolsImageList40_40.Images.SetKeyName(5, "jtagice3.bmp");
            this.toolsImageList40_40.Images.SetKeyName(6, "avrispmkii.bmp");
            this.toolsImageList40_40.Images.SetKeyName(7, "qt600.bmp");
            this.toolsImageList40_40.Images.SetKeyName(8, "stk500.bmp");
            this.toolsImageList40_40.Images.SetKeyName(9, "simice.bmp");
            // 
            // WindowsFormElements
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "WindowsFormElements";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList toolsImageList40_40;
    }
}
