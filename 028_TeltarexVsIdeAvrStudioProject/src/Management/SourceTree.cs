/*
 * An unordered collection of root source nodes that forwards a visitor to each root and compares
 * trees by Path-based node equality. The roots sequence is stored as given and enumerated again by
 * every Accept, Equals and GetHashCode call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class SourceTree
    {
        #region Fields
        private readonly IEnumerable<SourceNode> roots;
        #endregion

        #region Constructors
        public SourceTree() : this(Enumerable.Empty<SourceNode>())
        {
        }

        /// <summary>
        /// No copy is made, so a lazy sequence is re-evaluated on each enumeration.
        /// </summary>
        public SourceTree(IEnumerable<SourceNode> roots)
        {
            this.roots = roots;
        }
        #endregion

        #region Methods
        public void Accept(ISourceTreeVisitor visitor)
        {
            // Roots are visited in the sequence's order; each node's Accept decides how its
            // children are reached.
            foreach (SourceNode src in this.roots)
            {
                src.Accept(visitor);
            }
        }
        #endregion

        #region Properties
        public IEnumerable<SourceNode> Roots
        {
            get
            {
                return this.roots;
            }
        }
        #endregion
        #region overloads
        public override bool Equals(object obj)
        {
            if (obj == null) 
            {
                return false;
            }
            if (!(obj is SourceTree)) 
            {
                return false;
            }
            SourceTree objectToCompare = obj as SourceTree;
            // Equal counts are required first, then each root here must have an equal root in the
            // other tree. Order is ignored and duplicates are not matched one to one, so [A, A]
            // and [A, B] compare equal.
            if (this.Roots.Count() != objectToCompare.Roots.Count())
            {
                return false;
            }
            var roots1 = this.Roots.GetEnumerator();
            while (roots1.MoveNext())
            {
                SourceNode currentObj = roots1.Current as SourceNode;
                if (!objectToCompare.Roots.Any(source => source.Equals(currentObj)))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            const int a_prime = 23;
            int hash = a_prime;
            var roots2 = this.Roots.GetEnumerator();
            while (roots2.MoveNext())
            {
                // Summing makes the hash independent of root order, matching Equals.
                hash += roots2.Current.GetHashCode();
            }

            return hash;
        }

        public static bool operator ==(SourceTree objA, SourceTree objB)
        {
            if (ReferenceEquals(objA, null))
            {
                return ReferenceEquals(objB, null);
            }
            return objA.Equals(objB);
        }

        public static bool operator !=(SourceTree objA, SourceTree objB)
        {
            return !(objA == objB);
        }
        #endregion
    }
}
