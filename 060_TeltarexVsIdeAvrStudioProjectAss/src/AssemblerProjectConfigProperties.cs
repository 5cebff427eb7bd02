/*
 * COM-visible configuration properties type for assembler projects. It adds no members, so every
 * property and its behaviour come from AvrProjectConfigProperties.
 */
using Teltarex.VsIde.AvrStudio.Common;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;


namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    [ComVisible(true)]
    [CLSCompliant(false)]
    public class AssemblerProjectConfigProperties : AvrProjectConfigProperties
    {
        /// <summary>
        /// Requires an AssemblerProjectConfig, so only assembler configurations can create it.
        /// </summary>
        public AssemblerProjectConfigProperties(AssemblerProjectConfig projectConfig)
            : base(projectConfig)
        {

        }
    }
}
