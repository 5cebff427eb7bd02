/*
 * Runs a Quick Launch search over an in-memory command set and reports each entry whose keywords
 * contain the typed text. Every entry in SearchDRSetPopulator.SearchResultDataSet has a list of
 * query strings plus a command name and description, and a match is reported as a SearchResult for
 * the provider. On an exception the task is marked failed, completion is still reported with the
 * count so far, and a warning goes to the status service.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Windows;
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    public partial class SearchTask : VsSearchTask
    {
        /// <summary>
        /// Runs once for the type before first use, so all tasks share one lookupTable.
        /// </summary>
        static SearchTask()
        {
            lookupTable = new Dictionary<string, string>();
        }
        public SearchTask(SearchProvider provider, uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchProviderCallback pSearchCallback)
            : base(dwCookie, pSearchQuery, (IVsSearchCallback)pSearchCallback)
        {
            this.provider = provider;
        }

        protected override void OnStartSearch()
        {
            try
            {
                /* Do not search if we have been asked to stop */
                if (TaskStatus == VSConstants.VsSearchTaskStatus.Stopped)
                    return;

                string query = SearchQuery.SearchString;
                SearchResult result = null;
                foreach (var searchResult in SearchDRSetPopulator.SearchResultDataSet)
                {
                    foreach (var searchQuery in searchResult.QueryStringList)
                    {
                        // This is a case-insensitive substring test, so "uart" matches "Configure
                        // UART". An empty search string matches at index 0, so every entry with at
                        // least one query string is reported.
                        if (searchQuery.IndexOf(query, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            result = new SearchResult(searchResult.SearchResultSet.CommandName, searchResult.SearchResultSet.Description, "", provider);
                            if (result != null)
                            {
                                SearchCallback.ReportResult(this, result);
                                ++SearchResults;
                                // Skips this entry's remaining keywords, so an entry is reported
                                // at most once even if several of them match.
                                break;
                            }
                        }
                    }
                }

                SetTaskStatus(VSConstants.VsSearchTaskStatus.Completed);
                SearchCallback.ReportComplete(this, SearchResults);
            }
            catch (Exception ex)
            {
                ErrorCode = ex.HResult;
                SetTaskStatus(VSConstants.VsSearchTaskStatus.Error);
                SearchCallback.ReportComplete(this, SearchResults);
                ATServiceProvider.StatusService.ReportWarning(1000, string.Format("Error in finding the search query {0} @misc quick launch provider", this.SearchQuery.SearchString));
            }
        }

        protected IVsSearchProviderCallback SearchCallback { get { return (IVsSearchProviderCallback)base.SearchCallback; } }
    }
}
