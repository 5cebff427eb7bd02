/*
 * Fields of a help search task: where the help catalog is and in which locale, the catalog and its
 * reader, and the provider that started the search.
 */
using Microsoft.VisualStudio.Help.Runtime;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    public partial class HelpSearchTask
    {
        /// <summary>Topics fetched per search: the first page only.</summary>
        private const int PageSize = 20;
        private readonly string catalogPath;
        private readonly string locale;
        private readonly CatalogRead catalogRead;
        private readonly Catalog catalog;
        private readonly HelpSearchProvider provider;
    }
}
