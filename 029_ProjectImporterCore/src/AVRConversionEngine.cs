using System;
using System.Collections.Generic;
using System.IO;
using ProjectImporter.Core.Logging;
using ProjectImporter.Core.Framework;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace ProjectImporter.Core
{
    /// <summary>
    /// Base for one import run. Subclasses supply the source projects, project count, solution
    /// location and name; Run creates the solution, converts each project and saves the log.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public abstract class AVRConversionEngine
    {
        ImportSummaryLogger eventSource = new ImportSummaryLogger(LogSeverity.Success);
        List<ILoggerSink> loggersinks = new List<ILoggerSink>();
        ConversionLog conversionLog;
        IAVRSolution solution;
        /// <summary>
        /// 1-based index of the project being converted, used to map per-project progress onto the
        /// overall bar.
        /// </summary>
        private int currentProjectNumber = 0;

        /// <summary>
        /// Returns the Source projects along with information on how to perform the conversion
        /// </summary>
        /// <param name="solution">Handle to the current solution</param>
        /// <returns>Source projects and information on how to perform the conversion</returns>
        protected abstract IEnumerable<Tuple<IAsSourceProjectInfoProvider, IAsProjectConversionTarget>> GetSourceProjectsAndTargets(IAVRSolution solution);



        /// <summary>
        /// Get the Project Count
        /// </summary>
        /// <returns>Number of projects</returns>
        protected abstract int GetProjectCount();

        /// <summary>
        /// Returns the location where AVR Studio solution must be saved
        /// </summary>
        protected abstract string SolutionLocation { get; }


        /// <summary>
        /// Returns the name of the solution
        /// </summary>
        protected abstract string SolutionName { get; }

        /// <summary>
        /// Overall conversion status changed event
        /// </summary>
        public event EventHandler<ConversionStatusChangedEventArgs> ConversionStatusChanged;

        /// <summary>
        /// Import status (start-stop) changed event
        /// </summary>
        public event EventHandler<ImportStatusChangedEventArgs> ImportStatusChanged;

        public ImportSummaryLogger EventSource
        {
            get { return this.eventSource; }
        }

        /// <summary>
        /// Clears the registered sinks
        /// </summary>
        private void ClearImportSummaryLogger()
        {
            eventSource.ClearSinks();
        }

        /// <summary>
        /// Registers the specified event sinks
        /// </summary>
        /// <param name="loggerSinks">Event sinks</param>
        public void RegisterSinks(IEnumerable<ILoggerSink> loggerSinks)
        {
            this.loggersinks.AddRange(loggerSinks);
        }

        /// <summary>
        /// Run the conversion in another thread
        /// </summary>
        public void RunAsync()
        {
            // Run executes on a thread-pool thread, so every event and sink call reaches its
            // handlers off the UI thread.
            ThreadPool.QueueUserWorkItem((state) => this.Run());
        }

        /// <summary>
        /// Null until SaveConversionLog runs, so it stays unset when Run fails earlier.
        /// </summary>
        public string ConversionLogFilePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts the conversion process
        /// </summary>
        public void Run()
        {
            try
            {
                // Raised first so the wizard disables Finish and Previous before any work starts.
                RaiseImportStatusChanged(new ImportStatusChangedEventArgs(ImportStatus.Started));
                // Clears sinks left on the event source by a previous run before AddSinks
                // registers them again.
                ResetSettings();
                AddSinks();
                // Initialize must come before ConvertProjects, which hands this solution to
                // GetSourceProjectsAndTargets.
                solution = CreateSolution();
                solution.Initialize(this.SolutionLocation, this.SolutionName);
                ConvertProjects();
                // ConvertProjects catches its own failures, so the solution is committed and the
                // log saved even when a project conversion throws.
                solution.Commit();
                AddtoProjectMruList();
                SaveConversionLog();
            }
            catch (Exception e)
            {
                // Any failure writes an error entry and forces progress to 100 so the bar does not
                // stall.
                eventSource.Write(new LogEntry(LogSeverity.Error, "Failure: " + e.Message, e));
                ConversionStatusChangedEventArgs convrsionStatusChangedEventArgs = new ConversionStatusChangedEventArgs(100);
                RaiseConversionStatusChanged(convrsionStatusChangedEventArgs);
            }
            finally
            {
                // Always raised, failure or not, so the wizard re-enables Finish and Previous.
                RaiseImportStatusChanged(new ImportStatusChangedEventArgs(ImportStatus.Finished));
            }
        }

        private void RaiseImportStatusChanged(ImportStatusChangedEventArgs e)
        {
            if (ImportStatusChanged != null)
            {
                ImportStatusChanged(this, e);
            }
        }


        /// <summary>
        /// Add the Solution to MRU List in the start page
        /// </summary>
        private void AddtoProjectMruList()
        {
            Teltarex.VsIde.AvrStudio.Project.AvrMRUListUpdater.ShowStartPage();
            // Adds SolutionLocation\SolutionName.atsln to the start page list.
            Teltarex.VsIde.AvrStudio.Project.AvrMRUListUpdater.AddToProjectMruList(Path.Combine(this.SolutionLocation, this.SolutionName + ".atsln"));
            Teltarex.VsIde.AvrStudio.Project.AvrMRUListUpdater.CloseStartPageIfActive();
        }

        /// <summary>
        /// Converts the projects
        /// </summary>
        private void ConvertProjects()
        {
            try
            {
                foreach (Tuple<IAsSourceProjectInfoProvider, IAsProjectConversionTarget> projectConversionSettings in this.GetSourceProjectsAndTargets(solution))
                {
                    ProjectImporter.Core.Framework.ProjectConversionEngine projectConversionEngine = new Core.Framework.ProjectConversionEngine(projectConversionSettings.Item1, projectConversionSettings.Item2, this.eventSource);
                    // Incremented before Run so this project's progress maps to its own slice of
                    // the bar.
                    currentProjectNumber++;
                    projectConversionEngine.ConversionStatusChanged += RaiseConversionStatusChanged;
                    projectConversionEngine.Run();
                    // Unsubscribed after each project so the finished engine keeps no reference
                    // back to this object.
                    projectConversionEngine.ConversionStatusChanged -= RaiseConversionStatusChanged;
                }
            }
            catch (Exception e)
            {
                eventSource.Write(new LogEntry(LogSeverity.Error, "Failure: " + e.Message, e));
                ConversionStatusChangedEventArgs convrsionStatusChangedEventArgs = new ConversionStatusChangedEventArgs(100);
                RaiseConversionStatusChanged(convrsionStatusChangedEventArgs);
            }
        }

        private void SaveConversionLog()
        {
            // Month-day-year and hour-minute-second joined by hyphens keep colons out of the file
            // name, and runs started in different seconds get separate files.
            string logFileName = string.Format("ConversionLog-{0}.xml", DateTime.Now.ToString("MM-dd-yyyy HH-mm-ss"));
            this.ConversionLogFilePath = Path.Combine(this.SolutionLocation, logFileName);
            conversionLog.Save(this.ConversionLogFilePath);
        }

        /// <summary>
        /// Event raised to inform that conversion status changed
        /// </summary>
        /// <param name="sender">Conversion engine</param>
        /// <param name="e">Provides percentage of conversion progress</param>
        private void RaiseConversionStatusChanged(object sender, ConversionStatusChangedEventArgs e)
        {
            // Scales the project's 0 to 100 into its slice of the total. Example: with 4 projects,
            // the second at 50 gives 50/4 + 1*25 = 37.5, rounded up to 38.
            int percent = (int)Math.Ceiling((e.Percent / (double)this.GetProjectCount()) + ((currentProjectNumber - 1) * (100 / (double)this.GetProjectCount())));
            ConversionStatusChangedEventArgs conversionPercentageStatus = new ConversionStatusChangedEventArgs(percent);
            RaiseConversionStatusChanged(conversionPercentageStatus);
        }

        private void RaiseConversionStatusChanged(ConversionStatusChangedEventArgs eventArgs)
        {
            if (ConversionStatusChanged != null)
            {
                ConversionStatusChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Creates the AVR Solution
        /// </summary>
        /// <returns>Handle to the created solution</returns>
        protected virtual IAVRSolution CreateSolution()
        {
            IAVRSolution solution = new AvrSolution(ObvaFen.Utilities.Shell.ShellServices.IVsSolution(), ObvaFen.Utilities.Shell.ShellServices.DTE());
            return solution;
        }

        /// <summary>
        /// Adds the sinks on which events has to be reported
        /// </summary>
        private void AddSinks()
        {
            // A new ConversionLog per run, so each saved file holds only this run's entries.
            conversionLog = new ConversionLog();
            eventSource.RegisterSink(StatusReporterSink.Instance);
            eventSource.RegisterSink(conversionLog);
            foreach (ILoggerSink sink in this.loggersinks)
            {
                eventSource.RegisterSink(sink);
            }
        }

        /// <summary>
        /// Resets all settings
        /// </summary>
        protected void ResetSettings()
        {
            currentProjectNumber = 0;
            ClearImportSummaryLogger();
        }

        /// <summary>
        /// Utility method to perform a safe invoke
        /// </summary>
        /// <param name="action">Action to invoke</param>
        protected void SafeInvoke(Action action)
        {
            Exception exception = null;
            // Dispatcher.Invoke blocks until the action has run on the WPF UI thread; an exception
            // is captured there and rethrown on the calling thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }));
            if (exception != null)
                throw exception;
        }
    }
}
