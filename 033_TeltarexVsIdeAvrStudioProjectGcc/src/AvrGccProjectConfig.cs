/*
 * Project configuration for GCC projects that plugs in GCC-specific configuration properties and a
 * single buildable configuration object. The buildable object is created on the first
 * get_BuildableProjectCfg call, and the same instance is returned afterwards. Any build state it
 * holds is therefore shared across calls.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using System.Diagnostics.CodeAnalysis;
using Teltarex.VsIde.AvrStudio.Project.Management;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Project.DebugDialogs;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.DataCallbacks;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    /// <summary>
    /// Custom project config classes could derive from base classes as shown below.
    //  and override the desired methods to customize the behavior.
    /// </summary>
    public class AvrGccProjectConfig : AvrProjectConfig
    {
        private BuildableProjectConfig buildableProjectConfig = null;

        public AvrGccProjectConfig(AvrProjectNode projectNode, string configurationName)
            : base(projectNode, configurationName)
        {
        }

        protected override AvrProjectConfigProperties CreateConfigProperties()
        {
            // Each call returns a new AvrGccProjectConfigProperties bound to this configuration.
            return new AvrGccProjectConfigProperties(this);
        }

        public override int get_BuildableProjectCfg(out IVsBuildableProjectCfg pb)
        {
            if (buildableProjectConfig == null)
            {
                buildableProjectConfig = new AvrGCCBuildableProjectConfig(this);
            }

            pb = buildableProjectConfig;
            return VSConstants.S_OK;
        }
    }
}
