/*
 * Provides the buildable configuration that GCC project configurations hand to Visual Studio for
 * building. It captures the owning project node at construction and passes each StartBuild call,
 * with its pane and options, unchanged to the base class.
 */
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.Build.Execution;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.DebugDialogs;
using Teltarex.VsIde.AvrStudio.GccBridge;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.Exceptions;
using Teltarex.VsIde.CDT.Utility;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Extensibility.Display;
using System.Windows.Forms;
using Teltarex.VsIde.Dialogs;
using ObvaFen.Services;
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public class AvrGCCBuildableProjectConfig : AvrBuildableProjectConfig
    {
        private const uint OPTION_REBUILD = 1;

        private readonly AvrGCCNode projectNode;
   
        public AvrGCCBuildableProjectConfig(ProjectConfig config) : base(config)
        {
            // The cast throws InvalidCastException if the configuration belongs to a project
            // manager that is not an AvrGCCNode.
            projectNode = (AvrGCCNode)config.ProjectMgr;
        }

        public override int StartBuild(IVsOutputWindowPane pane, uint options)
        {
            return base.StartBuild(pane, options);
        }
    }
}
