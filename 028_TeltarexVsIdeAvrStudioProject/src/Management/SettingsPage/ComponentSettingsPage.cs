/*
 * Property page titled Packs that hosts the component settings control and forwards that control's
 * data-changed event to the other project pages. It stores nothing itself, so applying only clears
 * the dirty flag.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage
{
    using System;
    using System.Windows.Forms;

    using Teltarex.VsIde.AvrStudio.Project;
    using Teltarex.VsIde.AvrStudio.Project.Management.UI;

    public class ComponentSettingsPage : AvrProjectSettingsPage
    {
        private ComponentSettingsHostControl _componentSettingsHostControl;

        public ComponentSettingsPage()
        {
            this.Name = "Packs";
        }

        protected override void BindProperties()
        {
            // Relies on GetProjectPropertiesEditorControl having created the control first;
            // otherwise this subscription fails on a null field.
            this._componentSettingsHostControl.ComponentSettingsPageDataChanged += _componentSettingsHostControl_ComponentSettingsPageDataChanged;
            base.BindProperties();
        }

        protected override int ApplyChanges()
        {
            IsDirty = false;
            return 0;
        }

        protected override Control GetProjectPropertiesEditorControl()
        {
            this._componentSettingsHostControl = new ComponentSettingsHostControl(this.ProjectMgr);
            return this._componentSettingsHostControl;
        }

        private void _componentSettingsHostControl_ComponentSettingsPageDataChanged(object sender, EventArgs e)
        {
            this.NotifyOtherPages();
        }
    }
}
