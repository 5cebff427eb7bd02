/*
 * Runs a quick launch search for "START" through the search provider, with a callback that
 * collects reported results and signals completion. It then checks which commands were found and
 * their display text, rebuilds a result from its persistence data, and checks that a search
 * created with a first argument of 0 gives null. The metadata file is copied next to the
 * provider's assembly before the provider is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.AVRStudio.Branding.ASQuickLaunch;
using Xunit;

namespace Tests.Shell
{
    public class QuickLaunchSearchTests
    {
        private class Query : IVsSearchQuery
        {
            public Query(string text) { SearchString = text; }
            public string SearchString { get; private set; }
            public uint ParseError { get { return 0; } }
            /// <summary>
            /// Reports no tokens, so the provider has only SearchString to work from.
            /// </summary>
            public uint GetTokens(uint dwMaxTokens, IVsSearchToken[] rgpSearchTokens) { return 0; }
        }

        private class Callback : IVsSearchProviderCallback, IVsSearchCallback
        {
            public readonly List<IVsSearchItemResult> Results = new List<IVsSearchItemResult>();
            /// <summary>
            /// Set only by ReportComplete; the test waits on it for up to ten seconds.
            /// </summary>
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public void ReportResult(IVsSearchTask pTask, IVsSearchItemResult pSearchItemResult) { Results.Add(pSearchItemResult); }
            public void ReportResults(IVsSearchTask pTask, uint dwResults, IVsSearchItemResult[] pSearchItemResults) { Results.AddRange(pSearchItemResults); }
            public void ReportProgress(IVsSearchTask pTask, uint dwProgress, uint dwMaxProgress) { }
            public void ReportComplete(IVsSearchTask pTask, uint dwResultsFound) { Done.Set(); }
        }

        [Fact]
        public void KeywordsOfTheMetadataFindTheirCommandsOnce()
        {
            // The keyword table ships beside the provider's assembly.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quicklaunch.metadata"),
                Path.Combine(Path.GetDirectoryName(typeof(SearchProvider).Assembly.Location), "quicklaunch.metadata"), true);
            var provider = new SearchProvider();
            var callback = new Callback();

            // Start only begins the search; results arrive later through the callback, and
            // completion is awaited below.
            provider.CreateSearch(1, new Query("START"), callback).Start();

            Assert.True(callback.Done.Wait(10000));
            var results = callback.Results.Cast<SearchResult>().ToList();
            // Each command appears exactly once, in the order it was reported.
            Assert.Equal(new[] { "View.StartPage", "Debug.Start" }, results.Select(r => r.CommandName));
            Assert.Equal("Start Page", results[0].DisplayText);
            Assert.Equal("Debug.Start", ((SearchResult)provider.CreateItemResult(results[1].PersistenceData)).CommandName);
            // The same query text in lower case is never searched here, because a first argument
            // of 0 makes CreateSearch return null.
            Assert.Null(provider.CreateSearch(0, new Query("start"), callback));
        }
    }
}
