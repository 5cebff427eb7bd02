using Eldalor.DevStore.Domain;
using Microsoft.VisualStudio.ExtensionsExplorer;
using System.Linq;

namespace Eldalor.DevStore.Client.Component
{
    /// <summary>
    /// Represents the tree-view node in the Market that shows search results.
    /// </summary>
    internal class SearchTreeNode : MarketTreeNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SearchTreeNode"/> class.
        /// </summary>
        /// <param name="parent">The parent tree node.</param>
        /// <param name="sortData">A value indicating the relative sorting and column position of extensions in the Extensions list.</param>
        /// <param name="searchTerms">The search terms.</param>
        public SearchTreeNode(IVsExtensionsTreeNode parent, IVsSortDataDescriptorSource sortData, string searchTerms)
            : base(parent, sortData, MarketFilterKind.All, Properties.Resources.SearchTreeNode_Name)
        {
            this.searchTerms = searchTerms;
        }

        protected override IQueryable<Product> GetExtensions(IDevStoreClient client)
        {
            // The raw search terms go straight to the server as the query parameter, in place of
            // the filter text the base class would build.
            return client.QueryProducts(this.searchTerms);
        }

        protected override int GetExtensionsCount(IDevStoreClient client)
        {
            return client.QueryProductsCount(this.searchTerms);
        }

        private string searchTerms;
    }
}
