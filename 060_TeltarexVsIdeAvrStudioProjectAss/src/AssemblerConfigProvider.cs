/*
 * Gives assembler projects their own configuration objects by overriding the configuration factory
 * hook of AvrConfigProvider, so that each named configuration becomes an AssemblerProjectConfig
 * bound to the same project node.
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
    public class AssemblerConfigProvider : AvrConfigProvider
    {
        /// <summary>
        /// Kept here because the factory hook passes this node to every configuration it creates.
        /// </summary>
        private readonly AvrProjectNode projectNode;

       public AssemblerConfigProvider(AvrProjectNode projectNode) :base(projectNode)
        {
            this.projectNode = projectNode;
        }

      protected override ProjectConfig CreateProjectConfiguration(string configName)
       {
           return new AssemblerProjectConfig(projectNode, configName);
       }

    }
}
