/*
 * Wraps root source nodes and passes a visitor to each in order. The roots are enumerated afresh
 * on every Accept call, so a lazy sequence runs again each time.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
    public class ManagedBuildSourceTree
    {
        private readonly IEnumerable<SourceNode> roots;

        public ManagedBuildSourceTree(IEnumerable<SourceNode> roots)
        {
            this.roots = roots;
        }

        public void Accept(ISourceTreeVisitor visitor)
        {
            foreach (var node in roots)
            {
                node.Accept(visitor);
            }
        }
    }
}
