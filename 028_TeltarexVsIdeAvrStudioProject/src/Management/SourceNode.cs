/*
 * Base for nodes of a source tree, whose identity is Path alone. Subclasses supply visitor
 * dispatch and cloning. The defaults describe a leaf: no children, AddChild throws, and IsLink is
 * false with a throwing setter. Equals, GetHashCode and the == operators all agree on Path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public abstract class SourceNode
    {
        public string  Path { get; set; }

        /// <summary>
        /// Nodes of different subclasses with an equal Path compare equal. Path must be non-null on
        /// this node.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) 
            {
                return false;
            }
            if (!(obj is SourceNode)) 
            {
                return false;
            }
            SourceNode objectToCompare = obj as SourceNode;

            if (!Path.Equals(objectToCompare.Path))
            {
                return false;
            }

            return true;
        }
        public virtual IEnumerable<SourceNode> Children
        {
            get
            {
                return Enumerable.Empty<SourceNode>();
            }
        }

        public abstract void Accept(ISourceTreeVisitor visitor);
        public abstract SourceNode Clone();

        public virtual void AddChild(SourceNode child)
        {
            throw new InvalidOperationException("AddChild not supported.");
        }

        public virtual void RemoveChildren()
        {
        }

        public virtual bool IsLink {
          
            get
            {
                return false;
            }

            set
            {
               throw new Exception("IsLink not supported");
            }
        }

        public override int GetHashCode()
        {
            const int prime = 23;
	    // Changing Path after a node is put in a hash-based collection changes this hash.
	    return prime + Path.GetHashCode();
        }
	/// <summary>
	/// Two nulls are equal, and a null never equals a node.
	/// </summary>
	public static bool operator ==(SourceNode objA ,SourceNode objB)
        {
          if (ReferenceEquals(objA, null))
          {
              return ReferenceEquals(objB, null);
          }
          return objA.Equals(objB);  
        }

        public static bool operator !=(SourceNode objA,SourceNode objB)
        {
            return !(objA == objB);
        }
    }
}
