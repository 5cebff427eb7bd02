/*
 * Quick-launch search provider that starts a SearchTask for each query and rebuilds results from
 * persisted strings. It names itself through resource strings and uses its own class GUID as its
 * category.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    /// <summary>
    /// The "Misc Search" provider: keywords of quicklaunch.metadata to IDE commands.
    /// </summary>
    [Guid(GuidList.guidASQuickLaunchSearchProvider)]
    public class SearchProvider : IVsSearchProvider
    {
        public IVsSearchTask CreateSearch(uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchProviderCallback pSearchCallback)
        {
            // A zero cookie gets no task; any other cookie creates a SearchTask that reports
            // through the given callback.
            if (dwCookie == 0)
            {
                return null;
            }
            return new SearchTask(this, dwCookie, pSearchQuery, pSearchCallback);
        }

        public IVsSearchItemResult CreateItemResult(string lpszPersistenceData)
        {
            // Null when the persisted text has no separator after a non-empty command name.
            return SearchResult.FromPersistenceData(lpszPersistenceData, this);
        }

        public Guid Category
        {
            // Read from the Guid attribute on this class, so the category always matches the GUID
            // the provider is declared with.
            get { return GetType().GUID; }
        }

        public string DisplayText
        {
            get { return Resources.ASSearchProviderDisplayText; }
        }

        public string Description
        {
            get { return Resources.ASSearchProviderDescription; }
        }

        public string Shortcut
        {
            // No shortcut and no tooltip are offered.
            get { return null; }
        }

        public string Tooltip
        {
            get { return null; }
        }

        /// <summary>
        /// The provider adds no search options.
        /// </summary>
        public void ProvideSearchSettings(IVsUIDataSource pSearchOptions)
        {
        }
    }
}
