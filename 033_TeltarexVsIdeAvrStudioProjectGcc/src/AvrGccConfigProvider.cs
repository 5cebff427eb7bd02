/*
 * Creates an AvrGccProjectConfig for each configuration name, bound to the project node kept from
 * construction.
 */
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{    
    public class AvrGccConfigProvider : AvrConfigProvider
    {
        AvrProjectNode projectNode;
        public AvrGccConfigProvider(AvrProjectNode node) : base(node)
        {
            projectNode = node;
        }

        protected override ProjectConfig CreateProjectConfiguration(string configName)
        {
            return new AvrGccProjectConfig(projectNode, configName);
        }
    }
}
