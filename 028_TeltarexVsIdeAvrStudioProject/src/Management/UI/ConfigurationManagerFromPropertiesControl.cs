/*
 * Shows the solution's active configuration and platform, read from the IDE once per
 * InitializeComponent call.
 */
using System.Windows.Controls;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.Management.UI
{
    /// <summary>
    /// The bar above a properties page that names the active configuration and platform.
    /// </summary>
    public class ConfigurationManagerFromPropertiesControl : UserControl
    {
        /// <summary>
        /// With no IDE or no open solution, the bar stays blank.
        /// </summary>
        public void InitializeComponent()
        {
            var text = new TextBlock();
            var dte = ShellServices.DTE();
            var active = dte == null || dte.Solution == null ? null : dte.Solution.SolutionBuild.ActiveConfiguration as EnvDTE80.SolutionConfiguration2;
            if (active != null)
            {
                text.Text = string.Format("Configuration: {0}  Platform: {1}", active.Name, active.PlatformName);
            }
            Content = text;
        }
    }
}
