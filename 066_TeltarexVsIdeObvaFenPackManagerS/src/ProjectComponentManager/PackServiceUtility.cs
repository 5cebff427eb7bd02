using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager
{
    /// <summary>
    /// Converts the pack reader's component entries into its component queries.
    /// </summary>
    internal class PackServiceUtility
    {
        /// <summary>
        /// A query for the component that a device's project lists.
        /// </summary>
        public ComponentQuery Convert(AtComponentAttribute attribute)
        {
            var query = new ComponentQuery();
            query.Bind(QueryAttribute.eCVendor, attribute.CVendor);
            query.Bind(QueryAttribute.eCClass, attribute.CClass);
            query.Bind(QueryAttribute.eCGroup, attribute.CGroup);
            query.Bind(QueryAttribute.eCSub, attribute.CSub);
            query.Bind(QueryAttribute.eCVariant, attribute.CVariant);
            query.Bind(QueryAttribute.eCVersion, attribute.CVersion);
            return query;
        }
    }
}
