using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage
{
  /// <summary>
  /// Represents ASF settings page.
  /// </summary>
  [ComVisible(true)]
  [CLSCompliant(false)]
  public class AvrSoftwareFramworkSettingsPage : AvrProjectSettingsPage
  {
    private AvrSoftwareFrameworkProjectSettingsHostControl _projectSettingsHostControl;
    /// <summary>
    /// Initializes a new instance of the <see cref="AvrSoftwareFramworkSettingsPage"/> class.
    /// </summary>
    public AvrSoftwareFramworkSettingsPage()
    {
      this.Name = "ASF";
    }
    /// <summary>
    /// Apply changes for the ASF setting page.
    /// </summary>
    /// <returns>Returns 0 - S_OK indicating success.</returns>
    protected override int ApplyChanges()
    {
      // IsDirty is cleared only after the save returns. If ApplySettings throws, the page stays
      // dirty.
      ApplySettings();
      IsDirty = false;
      return VSConstants.S_OK;
    }
    /// <summary>
    /// Binds the properties to UI elements.
    /// </summary>
    protected override void BindProperties()
    {
      // _projectSettingsHostControl is assigned only in CreateControl, so this needs
      // GetProjectPropertiesEditorControl to have run first.
      this._projectSettingsHostControl.SelectVersionInProject((AvrProjectNode)this.ProjectMgr);
      base.BindProperties();
    }
    /// <summary>
    /// Applies the settings to the underlying model.
    /// </summary>
    private void ApplySettings()
    {
      _projectSettingsHostControl.ApplySettings((AvrProjectNode)this.ProjectMgr);
    }

    /// <summary>
    /// Right now is supposed to create the control
    /// </summary>
    /// <returns>the asf settings page control.</returns>
    protected override Control GetProjectPropertiesEditorControl()
    {
      return this.CreateControl();
    }

    /// <summary>
    /// Creates the AVR software framework project settings host control.
    /// </summary>
    private Control CreateControl()
    {
      // The control is created and loaded once per page. Later calls return the same instance, so
      // the VersionChanged subscription is never added twice.
      if (this._projectSettingsHostControl == null)
      {
        this._projectSettingsHostControl = new AvrSoftwareFrameworkProjectSettingsHostControl();
        this._projectSettingsHostControl.LoadAsfSettings((AvrProjectNode)this.ProjectMgr);
        this._projectSettingsHostControl.VersionChanged += new EventHandler<EventArgs>(this.VersionChanged);
      }
      return this._projectSettingsHostControl;
    }

    /// <summary>
    /// Handles the VersionChanged event of the Asf Software control.
    /// This helps us to make the page dirty in case user changes the version of ASF.
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event argument</param>
    private void VersionChanged(object sender, System.EventArgs e)
    {
      // Marking the page dirty is what leads to ApplyChanges saving the new ASF version.
      this.IsDirty = true;
    }
  }
}
