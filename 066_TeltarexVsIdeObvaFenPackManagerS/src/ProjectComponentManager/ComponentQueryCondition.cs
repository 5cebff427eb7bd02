/*
 * Pairs a wrapper component query with a pack context list so the pair can act as a value key. The
 * hash XORs the hashes of the two parts, and a null part adds 0. Equals matches when the queries
 * are equal and the lists are either both null or equal.
 */
using UIComponent = TeltarexPackManagerWrapper.ComponentQuery;
using PackContextList = TeltarexPackManagerWrapper.PackContextList;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager
{
    internal class ComponentQueryCondition
    {
        private UIComponent queryattr;
        private PackContextList packContextList;

        public ComponentQueryCondition(UIComponent query, PackContextList _list)
        {
            this.queryattr = query;
            this.packContextList = _list;
        }

        public override int GetHashCode()
        {
            int hashcode = 0;
            if (this.queryattr != null)
            {
                hashcode = this.queryattr.GetHashCode();
            }
            if (this.packContextList != null)
            {
                hashcode = hashcode ^ this.packContextList.GetHashCode();
            }
            return hashcode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The same instance returns true at once; == here compares references because the
            // class defines no operator.
            if (this == obj)
                return true;

            ComponentQueryCondition querycondition = obj as ComponentQueryCondition;
            if (querycondition == null)
            {
                return false;
            }

            // With both lists null, the queries alone decide; the next check then rejects a pair
            // where only one list is null.
            if (packContextList == null && querycondition.packContextList == null)
            {
                return queryattr.Equals(querycondition.queryattr);
            }

            if (packContextList == null || querycondition.packContextList == null)
            {
                return false;
            }
            return queryattr.Equals(querycondition.queryattr) && packContextList.Equals(querycondition.packContextList);
        }
    }
}
