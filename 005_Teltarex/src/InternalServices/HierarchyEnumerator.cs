/*
 * Walks a project hierarchy depth-first and reports item ids and their canonical names. GetItemIds
 * starts Traverse at the root, which yields each item before its children. Children come from
 * GetChildren, which follows the FirstChild and NextSibling properties. An item that hosts a
 * nested hierarchy is replaced by a walk of that hierarchy using a new enumerator. Results are
 * lazy, so the hierarchy is queried again each time a sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    public class HierarchyEnumerator
    {
        public HierarchyEnumerator(IVsHierarchy projectHierarchy)
        {
            this.projectHierarchy = projectHierarchy;
        }

        public IEnumerable<uint> GetItemIds()
        {
            const uint vsitemidRoot = VSConstants.VSITEMID_ROOT;
            const int skipItemId = 1;

            // Skips the first id yielded, which for a plain root is the root item itself, so only
            // the items below it are returned.
            return Traverse(vsitemidRoot).Skip(skipItemId);
        }

        public string GetCanonicalName(uint itemId)
        {
            if (projectHierarchy == null)
            {
                return "";
            }

            string result;
            projectHierarchy.GetCanonicalName(itemId, out result);

            return result;
        }

        private IEnumerable<uint> Traverse(uint itemId)
        {
            // NIL marks a missing child or an unconvertible property value, and yielding nothing
            // here keeps it out of the results.
            if (itemId == VSConstants.VSITEMID_NIL) yield break;

            IVsHierarchy nestedHierarchy;
            if (IsNestedHierarchy(itemId, out nestedHierarchy))
            {
                // The nested walk begins at the nested hierarchy's own root, so that root's id is
                // yielded in place of this item's id.
                var nestedTraverser = new HierarchyEnumerator(nestedHierarchy);
                foreach (var nestedItemId in nestedTraverser.Traverse(VSConstants.VSITEMID_ROOT))
                {
                    yield return nestedItemId;
                }
            }
            else
            {
                yield return itemId;

                foreach (var childId in GetChildren(itemId))
                {
                    foreach (var nestedId in Traverse(childId))
                    {
                        yield return nestedId;
                    }
                }
            }
        }

        private bool IsNestedHierarchy(uint itemId, out IVsHierarchy nestedHierarchy)
        {
            nestedHierarchy = null;

            var hierIdentity = typeof(IVsHierarchy).GUID;
            if (projectHierarchy == null)
            {
                return false;
            }

            IntPtr nestedHierarchyValue;
            uint nestedItemIdValue;

            // Only S_OK counts as nested; any other code, including other success codes, returns
            // false.
            var hr = projectHierarchy.GetNestedHierarchy(itemId, ref hierIdentity, out nestedHierarchyValue, out nestedItemIdValue);

            // If the hierarchy is nested get the VsHierarchy associated with the nested hierarchy.
            if (VSConstants.S_OK == hr)
            {
                nestedHierarchy = ConvertIntPtrToVsHierarchy(nestedHierarchyValue);
                return true;
            }

            return false;
        }

        private IEnumerable<uint> GetChildren(uint parentItemId)
        {
            if (parentItemId == VSConstants.VSITEMID_NIL) yield break;
            if (projectHierarchy == null) yield break;
            object pVar;
            int hr = projectHierarchy.GetProperty(parentItemId, (int)__VSHPROPID.VSHPROPID_FirstChild, out pVar);
            if (ErrorHandler.Failed(hr)) yield break;
            var childItemId = GetItemId(pVar);
            // The first child is yielded without a check, so a NIL first child reaches Traverse,
            // which ignores it.
            yield return childItemId;
            // Siblings are read until GetProperty reports failure.
            while (
                ErrorHandler.Succeeded(projectHierarchy.GetProperty(childItemId, (int)__VSHPROPID.VSHPROPID_NextSibling,
                                                                  out pVar)))
            {
                childItemId = GetItemId(pVar);
                yield return childItemId;
            }
        }

        private IVsHierarchy ConvertIntPtrToVsHierarchy(IntPtr nestedHierarchyPtr)
        {
            if (nestedHierarchyPtr == IntPtr.Zero) return null;

            // Convert the unkown interface pointer into an IVsHierarchy object.
            IVsHierarchy nestedHierarchy = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(nestedHierarchyPtr) as IVsHierarchy;

            // Release unmanaged reference because the managed conversion has taken place.
            System.Runtime.InteropServices.Marshal.Release(nestedHierarchyPtr);

            return nestedHierarchy;
        }

        /// <summary>
        /// Converts the boxed number that a hierarchy property returns into an item id; null or any
        /// other type gives NIL. Signed values are reinterpreted, so a boxed int of -1 becomes
        /// 4294967295, and a long keeps only its low 32 bits.
        /// </summary>
        private static uint GetItemId(object pvar)
        {
            if (pvar == null)
                return VSConstants.VSITEMID_NIL;
            if (pvar is int)
                return (uint)(int)pvar;
            if (pvar is uint)
                return (uint)pvar;
            if (pvar is short)
                return (uint)(short)pvar;
            if (pvar is ushort)
                return (ushort)pvar;
            if (pvar is long)
                return (uint)(long)pvar;
            return VSConstants.VSITEMID_NIL;
        }

        /// <summary>
        /// May be null, in which case the methods that query it return an empty string, false or no
        /// children.
        /// </summary>
        IVsHierarchy projectHierarchy;
    }
}
