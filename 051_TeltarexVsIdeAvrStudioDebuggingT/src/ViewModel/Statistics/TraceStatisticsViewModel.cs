/*
 * Keeps the coverage statistics tab up to date and supplies the sort rule for its result list. The
 * view model rebuilds its statistics from the coverage tracker whenever the tracker reports a
 * change and when tracing stops. It builds the list on the calling thread and swaps in a new model
 * on the dispatcher. The comparer orders rows by name or by coverage percentage, in either
 * direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using Teltarex.VsIde.AvrStudio.Utils.CodeNavigation;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics
{
    public class TraceStatisticsViewModel : TraceTabBaseViewModel
    {
        public TraceStatisticsViewModel(ICoverageService coverageService, ICodeLocator codeLocator, ICodeOpener codeOpener, IDispatcher dispatcher, ITraceStatusIndicator statusIndicator) : base(statusIndicator)
        {
            _codeOpener = codeOpener;
            // Without a coverage service or tracker no change event is wired, and UpdateData then
            // does nothing because it needs both the locator and the tracker.
            if (coverageService != null)
            {
                _coverageTracker = coverageService.GetCoverageTracker();
                if (_coverageTracker != null)
                    _coverageTracker.CoverageChanged += CoverageTrackerOnCoverageChanged;
            }
            _codeLocator = codeLocator;
            // Starts with an empty model so bindings have data before the first update arrives.
            _statisticsDataModel = new StatisticsDataModel(new List<StatisticsData>());
            _dispatcher = dispatcher;
        }

        private void CoverageTrackerOnCoverageChanged(object sender, EventArgs eventArgs)
        {
            UpdateData();
        }
        private ICodeOpener? _codeOpener;

        private StatisticsDataModel _statisticsDataModel;
        private ICodeLocator? _codeLocator;
        private ICoverageTracker? _coverageTracker;
        private readonly IDispatcher _dispatcher;

        public StatisticsDataModel StatisticsDataModel
        {
            get
            {
                return _statisticsDataModel;
            }
            set
            {
                // Replacing the whole model and raising the change here is what makes the bound
                // view refresh.
                _statisticsDataModel = value;
                RaisePropertyChanged("StatisticsDataModel");
            }
        }

        private void UpdateData()
        {
            if (_codeLocator != null && _coverageTracker != null)
            {
                try
                {
                    var statisticsDataPopulator = new Debugging.TraceView.Statistics.StatisticsDataPopulator();
                    var statisticsFiles = statisticsDataPopulator.GetStatisticsDataList(_coverageTracker);
                    // Only the assignment goes through the dispatcher, so the setter's change
                    // notification is raised there. The statistics list itself is built on
                    // whichever thread called UpdateData.
                    _dispatcher.BeginInvoke(() => { StatisticsDataModel = new StatisticsDataModel(statisticsFiles); });
                }
                catch (Exception)
                {
                    // Failures are reported to the status service, when one exists, instead of
                    // being rethrown.
                    IStatusReportService? statusService = ATServiceProvider.StatusService;
                    if (statusService != null)
                    {
                        string messageText = string.Format("Unable to open show the coverage statistics.");
                        IStatus status = new Status(42000,
                                                    StatusSeverity.Error, messageText);
                        statusService.ReportStatus(status);
                    }
                }
            
            }
        }

        public override string GetHelpIdentifier()
        {
            return "Teltarex.VsIde.AvrStudio.Debugging.TraceView.Coverage";
        }

        protected override void NotifyTraceStart()
        {
            /* No resetting required before trace start */
        }

        protected override void NotifyTraceStop()
        {
            UpdateData();
        }

        public ICodeOpener? CodeOpener
        {
            get 
            {
                return _codeOpener;
            }
            set 
            {
                _codeOpener = value;
            }
        }
    }

    /// <summary>
    /// this is used to compare Statistics Data in ResultsList 
    /// </summary>
    internal class StatisticsDataComparer : IComparer<StatisticsData>
    {
        public StatisticsDataComparer(string currentColumnName, ListSortDirection direction)
        {
            CurrentSortColumn = currentColumnName;
            SortDirection = direction;
        }

        public string CurrentSortColumn { get; set; }
        public ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// A null on either side compares as equal, and a column name other than the two handled
        /// leaves every pair equal.
        /// </summary>
        public int Compare(StatisticsData? sdx, StatisticsData? sdy)
        {
            var result = 0;
            if (sdx != null && sdy != null)
            {
                // Column names must match exactly, since Equals here is case-sensitive.
                if(CurrentSortColumn.Equals("Name"))
                    result = string.CompareOrdinal(sdx.Name, sdy.Name);
                else if(CurrentSortColumn.Equals("Coverage (%)"))
                    result = sdx.Percentage.CompareTo(sdy.Percentage);

                // Raw results are clamped to -1, 0 or 1 before the direction is applied. For
                // example, names "a" and "b" give a negative ordinal result, so -1, which becomes
                // 1 when sorting descending.
                if (result != 0)
                {
                    if (result < 0)
                        result = -1;
                    if (result > 0)
                        result = 1;
                    if (this.SortDirection == ListSortDirection.Descending)
                    {
                        result *= -1;
                    }
                }
            }
            return result;
        }
    }
}
