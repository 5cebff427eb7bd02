/*
 * Holds three project options shown on a Tools Options page: migrating projects to the
 * pack/component headers and linker scripts, suppressing the upgrade prompt, and copying external
 * files into the project when they are added. The DialogPage base loads and saves these public
 * properties. The static Instance gives other code in the assembly the most recently constructed
 * page.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.AvrStudioInfoService
{
    [Guid("D92986A8-FA9E-44A6-BA3B-4FB76DF686B4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public sealed class ProjectMiscOptionPage : DialogPage
    {
        #region Properties
        private static ProjectMiscOptionPage instance = null;
        internal static ProjectMiscOptionPage Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// These defaults apply before stored settings are loaded: both flags true, with
        /// DontShowMessageBox left false.
        /// </summary>
        public ProjectMiscOptionPage()
        {
            this.MigrateToPackInfra = true;
            this.CopyOnAddExternalItem = true;
            instance = this;
        }

        [Category("Project Update Settings")]
        [DisplayName("Migrate to Component Infrastructure")]
        [Description("This option adds the device related headers and linker scripts from Studio's pack/component infrastructure. Setting 'False' would mean that device related headers and linker scripts will be provided by user on their own.")]
        public bool MigrateToPackInfra { set; get; }

        [Category("Project Update Settings")]
        [DisplayName("Don't Show update messagebox")]
        [Description("The confirmation for project upgrade will not be shown while opening the project/solution created using lower version of Studio, instead the upgrade happens intrinsically")]
        public bool DontShowMessageBox { set; get; }

        [Category("File management")]
        [DisplayName("Copy file to project when adding existing file.")]
        [Description("When an external file is added, the file may be added as a link or copied to the solution folder. If this is set to true there will be created a copy of the external file in the project which is then added to the project. This setting will also changes the behavior when pasting or dragging files into the project.")]
        public bool CopyOnAddExternalItem { set; get; }

        #endregion

        #region Overrides
        /// <summary>
        /// Any exception while loading is swallowed, so no error reaches the shell. A failed load
        /// keeps the values already set, which on a first load are the constructor defaults.
        /// </summary>
        public override void LoadSettingsFromStorage()
        {
            try
            {
                base.LoadSettingsFromStorage();
                FireOptionsChangedEvent();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs when the user applies the page. The base call handles the apply before the change
        /// hook runs.
        /// </summary>
        protected override void OnApply(DialogPage.PageApplyEventArgs e)
        {
            base.OnApply(e);
            FireOptionsChangedEvent();
        }
        #endregion

        private void FireOptionsChangedEvent()
        {

        }
    }
}
