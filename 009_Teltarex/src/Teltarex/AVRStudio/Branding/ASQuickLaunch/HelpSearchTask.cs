/*
 * Runs a Quick Launch search against the locally installed help catalog and reports the matching
 * help topics. The constructor opens the catalog at the configured path and locale. The search
 * then queries it and hands each topic back through the provider callback. The finalizer closes
 * the catalog again. Failures become an error status, a completion report and a status warning.
 */
using Teltarex.VsIde.AvrStudio.Utils.Help;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Help.Runtime;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using ObvaFen.Services;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
	public partial class HelpSearchTask : VsSearchTask
	{
		public HelpSearchTask(HelpSearchProvider provider, uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchProviderCallback pSearchCallback)
			: base(dwCookie, pSearchQuery, (IVsSearchCallback)pSearchCallback)
		{
			catalogPath = Path.Combine(HelpManagerConfiguration.HelpCatalogBase, HelpManagerConfiguration.CatalogName);
			locale = HelpManagerConfiguration.CatalogLocale;
			catalogRead = new CatalogRead();
			catalog = new Catalog();
			this.provider = provider;
			catalog.Open(catalogPath, new string[] { locale });
		}
		/// <summary>
		/// The catalog opened in the constructor stays open for the task's lifetime and is closed
		/// only at finalization.
		/// </summary>
		~HelpSearchTask()
		{
			if (catalog.IsOpen)
				catalog.Close();
		}

		protected override void OnStartSearch()
		{
			try
			{
				/* Do not search if we have been asked to stop */
				if (TaskStatus == VSConstants.VsSearchTaskStatus.Stopped)
					return;

				// The trailing asterisk makes the typed text a wildcard, so words that merely
				// begin with it can match too.
				string query = string.Format("{0}*", SearchQuery.SearchString);
				int matches;
				// Only page 1 is requested, so no more than PageSize topics are ever reported.
				var topicCollection = catalogRead.GetSearchResults(this.catalog, query, new HelpFilter(), SearchOptions.None, PageSize, 1, out matches);
				foreach (Topic topic in topicCollection)
				{
					SearchCallback.ReportResult(this, new HelpSearchResult(topic, provider));
					++SearchResults;
				}
				SetTaskStatus(VSConstants.VsSearchTaskStatus.Completed);
				SearchCallback.ReportComplete(this, (uint)topicCollection.Count);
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
