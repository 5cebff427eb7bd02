/*
 * Assembler configuration that adds no state of its own; it only overrides the properties factory
 * so that configuration property pages receive AssemblerProjectConfigProperties.
 */
using Teltarex.VsIde.AvrStudio.Common;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using System.Diagnostics.CodeAnalysis;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public class AssemblerProjectConfig : AvrProjectConfig
    {
        public AssemblerProjectConfig(AvrProjectNode projectNode, string configurationName)
            : base(projectNode, configurationName)
        {
        }

        /// <summary>
        /// Called by the base configuration whenever it needs its properties object; passes this
        /// configuration so the properties read from it.
        /// </summary>
        protected override AvrProjectConfigProperties CreateConfigProperties()
        {
            return new AssemblerProjectConfigProperties(this); 
        }

    }
}
