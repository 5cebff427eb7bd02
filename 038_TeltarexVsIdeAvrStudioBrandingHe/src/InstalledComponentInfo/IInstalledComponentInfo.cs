using System.Windows;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo
{
    /// <summary>
    /// Provides service to provide information about installed component
    /// </summary>
    public interface IInstalledComponentInfo
    {
        /// <summary>
        /// Name that will be displayed in the list box on the help about dialog. 
        /// </summary>
        string Name { get; }

        /// <summary>   
        /// Description about the current install component. More detail information
        /// that will be displayed in the control on the right side of the list box.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Component that will be displayed on the right side of the list box
        /// </summary>
        FrameworkElement ComponentInfoControl { get; }
    }
}
