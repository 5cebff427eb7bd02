/*
 * A generic tree where each node keeps its value, its children in insertion order and a fixed
 * parent link set at creation. Children are created only through AddChild, which sets the parent.
 * Searches by value compare ToString() results, not the values themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class TreeNode<T>
    {
        private readonly T _data;
        private readonly LinkedList<TreeNode<T>> _children;
        private readonly TreeNode<T> _parent;

        public TreeNode(T data)
        {
            this._data = data;
            _parent = null;
            this._children = new LinkedList<TreeNode<T>>();
        }

        public TreeNode(T data, TreeNode<T> parent)
        {
            this._data = data;
            _parent = parent;
            this._children = new LinkedList<TreeNode<T>>();
        }

        public TreeNode<T> AddChild(T data)
        {
            var newNode = new TreeNode<T>(data, this);
            this._children.AddLast(newNode);
            return newNode;
        }

        public TreeNode<T> GetChild(int i)
        {
            // ElementAt walks the linked list, so cost grows with i; an index past the end throws.
            return this._children.ElementAt(i);
        }

        public LinkedList<TreeNode<T>> GetChildren()
        {
            return _children;
        }

        public TreeNode<T> GetParent()
        {
            return _parent;
        }

        public TreeNode<T> Root
        {
            get
            {
                var lastParentNode = this;
                while (lastParentNode._parent != null)
                {
                    lastParentNode = lastParentNode._parent;
                }
                return lastParentNode;
            }
        }

        /// <summary>
        /// Counts parent links: a root gives 0 and its child gives 1.
        /// </summary>
        public int Level()
        {
            int level = -1;
            for (TreeNode<T> node = this; node != null; node = node._parent)
                level++;
            return level;
        }

        /// <summary>
        /// For a root A with child B and grandchild C, GetParentValue("C") returns B. If nothing
        /// matches, the result is default(T).
        /// </summary>
        public T GetParentValue(T nodeValue)
        {
            var result = default(T);
            TreeNode<T> foundOne = null;
            GetParentNode(this, nodeValue, ref foundOne);
            if (foundOne != null)
            {
                if (foundOne._parent != null)
                    result = foundOne._parent._data;
            }
            return result;
        }

        public TreeNode<T> GetParentNode(T nodeValue)
        {
            TreeNode<T> result = null;
            TreeNode<T> foundOne = null;
            GetParentNode(this, nodeValue, ref foundOne);
            if (foundOne != null)
            {
                if (foundOne._parent != null)
                    result = foundOne._parent;
            }
            return result;
        }

        /// <summary>
        /// Searches only the descendants of currParent, depth first, and never matches currParent
        /// itself; result stays null when no child's ToString() equals the value's.
        /// </summary>
        public void GetParentNode(TreeNode<T> currParent, T nodeValue, ref TreeNode<T> result)
        {
            foreach (var child in currParent._children)
            {
                if (child.ToString() == nodeValue.ToString())
                {
                    result = child;
                    return;
                }
                GetParentNode(child, nodeValue, ref result);
            }
        }

        /// <summary>
        /// Calls the visitor on a node before its children, in pre-order; it uses only the given
        /// node and ignores the instance it is called on.
        /// </summary>
        public void Traverse(TreeNode<string> node, Action<TreeNode<string>> visitor)
        {
            visitor(node);
            foreach (var child in node._children)
            {
                Traverse(child, visitor);
            }
        }

        public override string ToString()
        {
            return _data.ToString();
        }
    }
}
