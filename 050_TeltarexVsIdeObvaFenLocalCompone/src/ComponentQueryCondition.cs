/*
 * Bundles a component query with an optional pack context list so that both together form one key
 * in the repository component cache.
 */
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    internal class ComponentQueryCondition
    {
        private PackContextList packContextList;
        private ComponentQuery queryattr;

        public ComponentQueryCondition(ComponentQuery queryattr, PackContextList packContextList)
        {
            this.queryattr = queryattr;
            this.packContextList = packContextList;
        }
    }
}
