/*
 * Builds a new source tree in which every non-link node's path is made relative to a source root
 * folder, while the original tree's nodes keep their paths. GetTransformedTree transforms each
 * root in order. TransformNode clones a node and rewrites the clone's path, then recursively
 * attaches transformed copies of the original node's children, so the result has the same shape as
 * the original.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Shell; 

namespace ProjectImporter.Core.Framework
{
    class SourceTreeNodePathTransformer
    {
        readonly string sourceRootFolder; 
        readonly SourceTree originalTree;
        List<SourceNode> transformedRoots = new List<SourceNode>(); 
        
        public SourceTreeNodePathTransformer (string sourceRootFolder, SourceTree original)
        {
            this.sourceRootFolder = sourceRootFolder; 
            this.originalTree = original; 
        }

        public SourceTree GetTransformedTree()
        {
            foreach(var root in originalTree.Roots)
            {
                transformedRoots.Add(TransformNode(root));
            }

            return new SourceTree(transformedRoots);
        }

        private SourceNode TransformNode(SourceNode node)
        {
            var transformedNode = node.Clone();
            // Any children the clone carries are cleared, so only the transformed copies added
            // below end up under it.
            transformedNode.RemoveChildren();
            if (!transformedNode.IsLink)
            {
                MakeNodePathRelativeToSource(transformedNode); 
            }

            foreach(var child in node.Children)
            {
                transformedNode.AddChild(TransformNode(child));
            }

            return transformedNode; 
        }

        private void MakeNodePathRelativeToSource(SourceNode node)
        {
            var relativePath = PackageUtilities.MakeRelative(sourceRootFolder, node.Path);
            node.Path = relativePath; 
        }
    }
}
