/*
 * A folder in the source tree holding its child nodes. Visitors reach it first and then each child
 * in order. Equality compares child counts without regard to order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class FolderNode : SourceNode
    {
        private readonly List<SourceNode> sourceNodes;

        public FolderNode(string absolutePath, IEnumerable<SourceNode> sourceNodes)
        {
            Path = absolutePath;
            // Copies the given sequence into a new list, so later changes to the caller's
            // collection don't affect this folder.
            this.sourceNodes = new List<SourceNode>(sourceNodes);
        }

        public override void Accept(ISourceTreeVisitor visitor)
        {
            // The folder is visited before its children, giving a pre-order walk of the whole
            // subtree.
            visitor.Visit(this);
            foreach (var sourceNode in sourceNodes)
            {
                sourceNode.Accept(visitor);
            }
        }

        public override SourceNode Clone()
        {
            // The child list is copied, but the child nodes themselves are the same objects as in
            // this folder.
            return new FolderNode(Path, sourceNodes);
        }

        public override IEnumerable<SourceNode> Children
        {
            get { return sourceNodes; }
        }

        public override void AddChild(SourceNode child)
        {
            sourceNodes.Add(child);
        }

        public override void RemoveChildren()
        {
            sourceNodes.Clear();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is FolderNode))
                return false;
            if (!base.Equals(obj))
                return false;
            var node = obj as FolderNode;
            // Checks that both folders hold the same children, each as many times, in any order.
            if (sourceNodes.Count != node.sourceNodes.Count)
                return false;
            var enumerator = (IEnumerator)sourceNodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var childObj = enumerator.Current as SourceNode;

                // For children [a, a, b] against [a, b, b], a occurs twice here and once there, so
                // the folders differ.
                if (node.sourceNodes.Count(source => source.Equals(childObj)) !=
                    sourceNodes.Count(source => source.Equals(childObj)))
                    return false;
            }
            return true;
        }

        public static bool operator ==(FolderNode objA, FolderNode objB)
        {
            // Reference equality first covers two nulls and the same instance; a null left side
            // with a non-null right is unequal.
            if ((object)objA == (object)objB)
                return true;
            if ((object)objA == null)
                return false;
            return objA.Equals(objB);
        }

        public static bool operator !=(FolderNode objA, FolderNode objB)
        {
            return !(objA == objB);
        }

        public override int GetHashCode()
        {
            // Summing child hashes ignores child order, so folders that are equal under the
            // count-based Equals also hash the same.
            int hash = 23;
            hash += base.GetHashCode();
            var enumerator = (IEnumerator)sourceNodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                hash += enumerator.Current.GetHashCode();
            }
            return hash;
        }
    }
}
