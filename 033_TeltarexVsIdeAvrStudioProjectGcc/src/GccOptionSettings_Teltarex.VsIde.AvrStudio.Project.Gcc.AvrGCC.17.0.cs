/*
 * Gives GCC project configurations their own configuration-properties type, which
 * AvrGccProjectConfig.CreateConfigProperties returns. It only forwards its constructor argument to
 * the base class.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Gcc {
    using Teltarex.VsIde.AvrStudio.CodeModel;
    using Teltarex.VsIde.AvrStudio.CodeModel.DataCallbacks;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Teltarex.VsIde.AvrStudio.Services.TargetService;
    using System;
    using System.Runtime.InteropServices;

    [ComVisibleAttribute(true)]
    [CLSCompliant(false)]
    public class AvrGccProjectConfigProperties : AvrProjectConfigProperties {
        
        public AvrGccProjectConfigProperties(AvrGccProjectConfig projectConfig) : 
                base(projectConfig) {
        }
    }
}
