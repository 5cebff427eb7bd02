/*
 * Keeps a list of live watches for the launched debug target and shows the newest traced value of
 * each. For each watch, AddLiveWatch evaluates a C expression, builds trace-source properties from
 * its address, opens a trace session and activates a source on it. Struct expressions become
 * parent nodes whose members are added recursively. The shared `watched` collection is the hub:
 * the timer handlers read the latest event of each enabled entry, while WriteToFile and AddHistory
 * pull full trace data from the same sessions. The _DebuggerEvents_ handlers and the Enter*
 * methods start or stop the two timers, reset scope flags and delete watches as the debugger
 * changes mode.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Documents;
using System.IO;
using System.Security.Permissions;
using ObvaFen.Framework;
using ObvaFen.Services;
using EnvDTE;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Events;
using Teltarex.VsIde.AvrStudio.TraceService;
using Microsoft.VisualStudio.Shell;

namespace DalmeRio.LiveWatch
{
    /// <summary>
    /// Interaction logic for LiveWatchControl.
    /// </summary>
    public partial class LiveWatchControl
    {
        /// <summary>
        /// Passed to ValueWatch.GetValue and copied into the history control, so the byte order
        /// used to decode every traced value is fixed at little-endian.
        /// </summary>
        private const bool IsLittleEndian = true;
        /// <summary>
        /// Separates several expressions in one input string, of which GetFirstVariable keeps only
        /// the first, and separates the columns of the CSV text built by WriteToFile.
        /// </summary>
        private const string Delimiter = ";";
        /// <summary>
        /// Column separator for the copy of the exported rows that WriteToFile places on the
        /// clipboard.
        /// </summary>
        private const string TabDelimiter = "\t";

        /// <summary>
        /// Timer started on entering run mode or by ToggleTimer. It is stopped in design mode, by
        /// ToggleTimer, or by TimerUpdateWatched once the debugger is no longer running.
        /// </summary>
        private readonly DispatcherTimer counter;
        private readonly DebuggerEvents debuggerEvents;
        /// <summary>
        /// Only emptied in the design-mode handler in this code.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> livevalues;
        /// <summary>
        /// Second timer, started together with counter in run mode and stopped together with it.
        /// </summary>
        private readonly DispatcherTimer sourceupdater;
        /// <summary>
        /// Every watch entry, including error entries and member entries of structs. Each entry
        /// with a session owns it, and DestroySingleSession releases it when the entry is removed
        /// or all watches are dropped.
        /// </summary>
        private readonly ObservableCollection<TraceDataInfo> watched;
        private DTE dte;
        /// <summary>
        /// Program counter of the newest event of the entry marked ShowSource, written by
        /// TimerUpdateWatched and read by TimerUpdateSource.
        /// </summary>
        private ulong currentsourceaddress;
        private bool displayhex;
        /// <summary>
        /// Entry under the pointer at left mouse-down; a non-null value arms
        /// ListPoints_PreviewMouseMove to start a drag, and it is cleared after a drag or an enable
        /// toggle.
        /// </summary>
        private TraceDataInfo draginfo;
        /// <summary>
        /// Set by an explicit AddHistory call and reused by later calls with null arguments, so
        /// break mode can refresh the same history view.
        /// </summary>
        private HistoryControl history;
        /// <summary>
        /// Breakpoint id of the entry whose history is shown; it only changes when AddHistory
        /// receives a control.
        /// </summary>
        private string historybreakpointid;
        private OptionsDialog liveWatchOptions;
        /// <summary>
        /// Last address navigated to, so TimerUpdateSource moves the editor only when the program
        /// counter changes.
        /// </summary>
        private ulong prevsourceaddress;
        /// <summary>
        /// True while one entry is marked to follow its source location; reset when the menu item
        /// is unchecked or design mode is entered.
        /// </summary>
        private bool showsource;
        /// <summary>
        /// Window-relative mouse position at left mouse-down, compared with later moves to detect
        /// the drag threshold.
        /// </summary>
        private Point startPoint;
        private Target target;
        private ITargetService2 targetService;
        /// <summary>
        /// False means the next DisableToggle call deactivates every source; each call flips it.
        /// </summary>
        private bool toggledisable;
        private ITraceService traceService;

        /// <summary>
        /// Releases any trace sessions still held by watch entries when the control is finalized.
        /// </summary>
        ~LiveWatchControl()
        {
            DestroyAllTraceSessions();
        }

        public OptionsDialog Options {
            get {
                return liveWatchOptions;
            }

            set {
                liveWatchOptions = value;
            }
        }

        /// <summary>
        /// Completion candidates for the input box. A scoped expression is delegated to Helpers.
        /// Otherwise the candidates are the names of current-frame locals that start with the typed
        /// text; for example "cou" matches locals "count" and "counter". With no stack frame the
        /// list is empty.
        /// </summary>
        private IEnumerable<string> AvailableVariables {
            get {
                if (Dte != null &&
                    Dte.Debugger != null &&
                    Dte.Debugger.CurrentStackFrame != null) {
                    if (Helpers.DoesExpressionContainScope(NewWatchValue.Text)) {
                        return Helpers.GetScopeVariables(NewWatchValue.Text);
                    }
                    return
                        Dte.Debugger.CurrentStackFrame.Locals.Cast<Expression>().Where(
                            local => local.Name.StartsWith(NewWatchValue.Text)).Select(local => local.Name).ToList();
                }
                return new List<string>();
            }
        }

        private ITraceService TraceService {
            get {
                // Fetched from the service provider on first use and cached; a null result is
                // asked for again on the next access.
                return traceService ?? (traceService = ATServiceProvider.TraceService);
            }
        }

        private ITargetService2 TargetService {
            get {
                // Cached like TraceService; the design-mode handler clears the cache so the next
                // debug session fetches the service again.
                return targetService ?? (targetService = ATServiceProvider.TargetService2);
            }
        }

        private Target CurrentTarget {
            get {
                // Target stays null when no target service or launched target exists, so every
                // access retries the lookup until one appears.
                if (target == null) {
                    UpdateCurrentTarget();
                }
                return target;
            }
        }

        private DTE Dte {
            get {
                // The as-cast yields null when the global service is not a DTE, and callers check
                // Dte for null before use.
                return dte ?? (dte = Package.GetGlobalService(typeof(DTE)) as DTE);
            }
        }

        private bool InDebugMode {
            get {
                // Only break mode counts: watches can be added while execution is stopped, not
                // while it runs or in design mode.
                if (Dte != null && Dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode) {
                    return true;
                }
                return false;
            }
        }

        private TraceDataInfo SelectedWatch {
            get {
                // Returns null with no selection; the format and show-source handlers rely on that
                // to do nothing.
                if (ListPoints != null && ListPoints.SelectedIndex != -1) {
                    return (TraceDataInfo)ListPoints.Items.GetItemAt(ListPoints.SelectedIndex);
                }
                return null;
            }
        }

        /// <summary>
        /// Serves two callers. With a control, it validates the list selection, remembers the
        /// control and captures the selected breakpoint id. With null arguments, as from the
        /// break-mode handler, it reloads the history of the remembered id. In both cases it copies
        /// the trace events of the matching entry into the history control.
        /// </summary>
        public void AddHistory(HistoryControl historyControl, ToolWindowPane window)
        {
            if (historyControl != null) {
                // An empty list or an ambiguous selection stops the request with a message before
                // the history control is remembered.
                if (ListPoints.Items.Count == 0) {
                    System.Windows.MessageBox.Show("Please add a variable for listing", "ObvaFen Live Watch History");
                    return;
                }
                if (ListPoints.Items.Count > 1 && ListPoints.SelectedIndex == -1) {
                    System.Windows.MessageBox.Show("Please select a variable for listing", "ObvaFen Live Watch History");
                    return;
                }
                // A lone entry is selected automatically, so the user need not click it first.
                if (ListPoints.Items.Count == 1) {
                    ListPoints.SelectedIndex = 0;
                }
                history = historyControl;
            }


            // A null call before any explicit request has nothing to refresh.
            if (history == null) {
                return;
            }
            // Only an explicit request changes the tracked id; refresh calls keep the earlier one.
            if (historyControl != null) {
                var traceinfo = (TraceDataInfo)ListPoints.Items.GetItemAt(ListPoints.SelectedIndex);
                historybreakpointid = traceinfo.BreakpointId;
            }

            if (historybreakpointid == null) {
                return;
            }
            // Clearing first means each refresh shows only the events fetched now, not the
            // previous load's rows appended again.
            history.watched.Clear();
            foreach (TraceDataInfo traceDataInfo in watched) {
                if (traceDataInfo.BreakpointId == historybreakpointid) {
                    var dataTcolumn = new List<string> { traceDataInfo.BreakpointId };
                    // Asks for the same start 0, size 0 range that WriteToFile uses for its
                    // export.
                    List<IEventRecord> eventCollection = GetDataTraceFromDataPointIds(dataTracePointsList: dataTcolumn, start: 0, size: 0);
                    if (eventCollection == null) {
                        return;
                    }
                    // State is handed over field by field before LoadValues, which builds the rows
                    // from it.
                    history.target = target;
                    history._result = eventCollection;
                    history._displayHex = displayhex;
                    history._isLittleendian = IsLittleEndian;
                    history.traceDataInfo = traceDataInfo;
                    history.LoadValues();

                    if (window != null) {
                        window.Caption = "Live Watch History of " + traceDataInfo.Watched;
                    }
                }
            }
            // Rebinding after the reload makes the grid show the refreshed watched list of the
            // history control.
            history.HistoryGrid.ItemsSource = history.watched;
        }

        /// <summary>
        /// Flips all sessions at once. The first call deactivates every active source and nulls it.
        /// The next call re-activates each from its stored SourceType and Properties. Entries
        /// without a session are skipped, and the activation status is not examined.
        /// </summary>
        public void DisableToggle()
        {
            foreach (TraceDataInfo traceDataInfo in watched) {
                if (traceDataInfo.Session != null) {
                    if (toggledisable) {
                        IStatus status;
                        traceDataInfo.Source = traceDataInfo.Session.Activate(
                            traceDataInfo.SourceType, traceDataInfo.Properties, out status);
                    }
                    else {
                        traceDataInfo.Session.Deactivate(traceDataInfo.Source);
                        traceDataInfo.Source = null;
                    }
                }
            }
            toggledisable = !toggledisable;
        }

        /// <summary>
        /// Enters the debug from design.
        /// </summary>
        public void EnterDebugFromDesign()
        {
            // Starts counter here only when no target service is available and the timer is
            // stopped. Then the target is refreshed and every watch left from an earlier session
            // is removed.
            ResetWarning();
            if (TargetService == null && counter != null && !counter.IsEnabled) {
                counter.Start();
            }
            UpdateCurrentTarget();
            WatchDeleteAll(true);
            NewWatchValue.IsEnabled = true;
        }

        /// <summary>
        /// Enters the design mode.
        /// </summary>
        public void EnterDesignMode()
        {
            // Destroys the sessions but leaves the entries in watched, so the list still shows
            // them.
            ResetWarning();
            DestroyAllTraceSessions();
        }

        /// <summary>
        /// Determines whether [is timer running].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is timer running]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTimerRunning()
        {
            // False when the timer was never created.
            return counter != null && counter.IsEnabled;
        }

        public void WatchDelete()
        {
            // With no selection there is nothing to delete.
            if (ListPoints.SelectedIndex == -1) {
                return;
            }
            // The session is released before removal; the Remove notification then finds Session
            // null and does nothing more.
            var traceDataInfo = (TraceDataInfo)ListPoints.Items.GetItemAt(ListPoints.SelectedIndex);
            DestroySingleSession(traceDataInfo);
            // Only the first entry with the same breakpoint id is removed. The break is needed
            // because removing from the collection while its Where enumeration continues would
            // throw.
            foreach (TraceDataInfo traceinfo in watched.Where(traceinfo => traceinfo.BreakpointId == traceDataInfo.BreakpointId)) {
                watched.Remove(traceinfo);
                break;
            }
        }

        public void WatchDeleteAll(bool save = true)
        {
            // Sessions are destroyed explicitly because ObservableCollection.Clear raises a Reset
            // notification, not Remove, so Watched_CollectionChanged would not release them.
            DestroyAllTraceSessions();
            watched.Clear();
        }

        public void WatchWrite()
        {
            // Exports the trace data of enabled watches to a chosen CSV file; the dialog is
            // disposed in finally even when ShowModal or the write throws.
            var sfd = new System.Windows.Forms.SaveFileDialog();
            try {
                sfd.Filter = "CSV file (*.csv)|*.csv|All Files (*.*)|*.*";
                sfd.FilterIndex = 1;
                sfd.RestoreDirectory = true;
                if (sfd.ShowModal(null) == System.Windows.Forms.DialogResult.OK) {
                    WriteToFile(sfd.FileName);
                }
            }
            finally {
                sfd.Dispose();
            }
        }

        internal void ToggleTimer()
        {
            // Flips counter between running and stopped; does nothing if the timer was never
            // created.
            if (counter != null && counter.IsEnabled) {
                counter.Stop();
            }
            else {
                if (counter != null) {
                    counter.Start();
                }
            }
        }

        private void UpdateCurrentTarget()
        {
            // Leaves the previous target in place when no target service is available; the as-cast
            // gives null if the launched target is not a Target.
            if (TargetService != null)
                target = TargetService.GetLaunchedTarget() as Target;
        }


        private void DestroyAllTraceSessions()
        {
            // Entries keep their place in watched; only their sessions and sources are released.
            if (TraceService != null) {
                foreach (TraceDataInfo watch in watched) {
                    DestroySingleSession(watch);
                }
            }
        }

        private void DestroySingleSession(TraceDataInfo info)
        {
            // Deactivates the source before destroying its session, then nulls both. A second call
            // on the same entry is therefore a no-op, which makes the WatchDelete followed by
            // Remove-notification sequence harmless.
            if (TraceService != null && info != null && info.Session != null) {
                if (info.Source != null) {
                    info.Session.Deactivate(info.Source);
                    info.Source = null;
                }
                TraceService.DestroySession(info.Session);
                info.Session = null;
            }
        }

        /// <summary>
        /// Guesses a type class from the type text by substring tests in a fixed order. The pointer
        /// test comes first, so "int *" gives Pointer. "unsigned int" and "uint8_t" both contain
        /// "int" and give Integer. "char" gives Char, "float" or "double" give Real. Anything else,
        /// such as a struct type name, falls through to Array.
        /// </summary>
        private TypeClass GetDataTypeforGDB(string expr)
        {
            if (expr.Contains("*")) {
                return TypeClass.TypeClassPointer;
            }
            if (expr.Contains("int")) {
                return TypeClass.TypeClassInteger;
            }
            if (expr.Contains("char")) {
                return TypeClass.TypeClassChar;
            }
            if (expr.Contains("float") || expr.Contains("double")) {
                return TypeClass.TypeClassReal;
            }
            return TypeClass.TypeClassArray;
        }

        /// <summary>
        /// Determines whether this instance is GDB.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is GDB; otherwise, <c>false</c>.
        /// </returns>
        private bool IsGdb()
        {
            // The first stack context's id decides when any exists; this reads the target field
            // directly rather than CurrentTarget.
            List<StackTraceInfo> stackTraceContexts = target.GetCurrentStacks();
            if (stackTraceContexts.Count >= 1) {
                return stackTraceContexts[0].ID.Contains("gdb");
            }
            // Without stack contexts, the first active solution project's "UseGdb" property
            // decides, compared with "True" ignoring case.
            if (Dte == null) {
                return false;
            }
            Project project;
            var arrProjecs = Dte.ActiveSolutionProjects as Array;
            if (arrProjecs == null || arrProjecs.Length <= 0) {
                return false;
            }
            project = arrProjecs.GetValue(0) as Project;
            if (project == null) {
                return false;
            }
            return string.Compare(project.Properties.Item("UseGdb").Value.ToString(), "True", StringComparison.CurrentCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Asks the target to evaluate "sizeof(expr)" in the first stack context. For variable "x"
        /// the text is "sizeof(x)". If the computation fails, reports a status, or its value is not
        /// convertible, the size stays 4.
        /// </summary>
        private int GetSizeofVaribleforGdb(string variable)
        {
            List<StackTraceInfo> stackTraceContexts = target.GetCurrentStacks();

            variable = "sizeof(" + variable + ")";
            int size = 4;
            ExpressionInfo sizeInfo;
            ValueInfo adrValue;
            SymbolInfo adrSymbol;

            IStatus status;
            // A non-null status counts as failure even when Compute returns true.
            if (!target.ExpressionsProxy.Compute(stackTraceContexts[0].ID, "C", variable, out sizeInfo, out adrValue, out adrSymbol, out status) || status != null) {
                return size;
            }
            if (adrValue != null) {
                try {
                    size = Convert.ToInt32(adrValue.Val);
                }
                catch (FormatException) {
                }
            }
            return size;
        }

        /// <summary>
        /// Adds one watch. Only the first ';' piece of the input is evaluated, but the whole input
        /// is stored as the entry name. A failed evaluation adds an error entry instead. Struct
        /// types become a composite node without a session. Any other type gets a session and an
        /// activated trace source, unless its Location collides with an existing watch. Member
        /// watches are then added recursively, with traceData as their parent.
        /// </summary>
        private void AddLiveWatch(string variables, string accessmode, TraceDataInfo parent = null)
        {
            ResetWarning();
            // Watches can only be created while the target exists and the debugger is in break
            // mode.
            if (CurrentTarget == null || !InDebugMode) {
                return;
            }
            string variable = GetFirstVariable(variables);

            List<StackTraceInfo> stackTraceContexts = CurrentTarget.GetCurrentStacks();

            ValueInfo adrValue;
            SymbolInfo adrSymbol;
            ExpressionInfo exprInfo;

            IStatus status;
            TraceDataInfo traceData = null;
            // The first stack context supplies the scope in which the C expression is evaluated.
            if (!CurrentTarget.ExpressionsProxy.Compute(stackTraceContexts[0].ID, "C", variable, out exprInfo, out adrValue, out adrSymbol, out status) || status != null) {
                string traceerror = "Variable '" + variable + "' does not exist in current context";
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(42000, StatusSeverity.Error, status.UserMessage));
                Warning.Content = traceerror;
                traceData = new ErrorTraceDataInfo(variables, traceerror, parent);
                watched.Add(traceData);
                // Setting DataContext to null and back forces the list to rebind to the changed
                // collection.
                ListPoints.DataContext = null;
                ListPoints.DataContext = watched;
                return;
            }
            // Only the results read from Compute are needed afterwards, so the expression handle
            // is released at once.
            CurrentTarget.ExpressionsProxy.Dispose(exprInfo.ID);

            var properties = new Dictionary<string, object>();
            // This also resets adrSymbol's Size and TypeClass on gdb targets, so the type class
            // must be read after this call.
            AddDefaultTraceSourceProperties(properties, exprInfo, adrSymbol, adrValue, variable, accessmode);

            TypeClass typeClass = (TypeClass)adrSymbol.TypeClass;

            // Structs are not traced as a whole; only their members get sources.
            if (!OnlyWatchChildren(typeClass)) {
                TraceDataInfo conflict = FindConflictingWatch(properties);
                if (conflict != null) {
                    // A conflict adds no entry and no session, only a warning naming the existing
                    // watch.
                    Warning.Content = "Adding LiveWatch for '" + variable + "' conflicts with the existing LiveWatch '" + conflict.Expression + "'";
                }
                else {
                    ITraceSession session = CreateTraceSession();
                    if (session == null) {
                        return;
                    }
                    // The chosen type decides whether SourceSettingsAreOk checks the core
                    // frequency.
                    TraceSourceType sourceType = SelectOptimalTraceSourceType(session.SupportedTraceSourceTypes,
                                                                              liveWatchOptions);
                    if (SourceSettingsAreOk(properties, sourceType, CurrentTarget)) {
                        ITraceSource source = session.Activate(sourceType, properties, out status);
                        // Activation counts only when a source is returned and the status is OK.
                        // Otherwise the new session is destroyed so no unused session remains.
                        if (source != null && status.IsOk()) {
                            // A single space, not an empty string, is written to the warning label
                            // on success.
                            Warning.Content = " ";
                            traceData = new TraceDataInfo(variables,
                                                              typeClass,
                                                              properties["Address"].ToString(),
                                                              string.Empty,
                                                              true,
                                                              source.Id, accessmode,
                                                              true,
                                                              adrSymbol.Size,
                                                              parent) {
                                                                  Session = session,
                                                                  Source = source,
                                                                  SourceType = sourceType,
                                                                  Properties = properties
                                                              };
                            watched.Add(traceData);
                        }
                        else {
                            traceService.DestroySession(session);
                            Warning.Content = status.Message;
                        }
                    }
                    else {
                        // Rejected settings also discard the session; the reason was already shown
                        // by SourceSettingsAreOk's dialogs.
                        traceService.DestroySession(session);
                    }
                    ListPoints.DataContext = null;
                    ListPoints.DataContext = watched;
                }
            }
            else {
                // The composite node is not added to watched; it only serves as the parent passed
                // to the member watches.
                traceData = new CompositeTraceDataInfo(variables, typeClass, parent);
            }

            // Runs after every outcome above, including a conflict or failed activation, where
            // traceData is still null.
            AddChildrenWatches(traceData, variable, typeClass, accessmode);
        }

        /// <summary>
        /// Two watches conflict when their "Location" values, decimal address strings, are equal.
        /// Entries without Properties are ignored, and the first match is returned. Without a
        /// Location key nothing can conflict.
        /// </summary>
        private TraceDataInfo FindConflictingWatch(Dictionary<string, object> properties)
        {
            if (properties == null || !properties.ContainsKey("Location")) {
                return null;
            }
            return watched.Where(watch => watch.Properties != null).Where(watch => watch.Properties.ContainsKey("Location") && watch.Properties["Location"].Equals(properties["Location"])).FirstOrDefault();
        }

        private static bool OnlyWatchChildren(TypeClass typeClass)
        {
            // Both plain structs and struct pointers are represented only through their members.
            return typeClass == TypeClass.TypeClassStruct || typeClass == TypeClass.TypeClassStructPointer;
        }

        /// <summary>
        /// Builds member expressions from the debugger's data members and adds each as a watch,
        /// which recurses until members have none. For struct "s" with member "a" the text is
        /// "s.a". Under a pointer the member name is used alone. For a struct pointer whose parent
        /// is a pointer the text is "(p).a". Members with empty names are skipped.
        /// </summary>
        private void AddChildrenWatches(TraceDataInfo info, string variable, TypeClass typeClass, string accessmode)
        {
            Expression expression = Dte.Debugger.GetExpression(variable);
            if (expression == null || expression.DataMembers == null) {
                return;
            }
            foreach (Expression expressionItem in expression.DataMembers) {
                if (!string.IsNullOrEmpty(expressionItem.Name)) {
                    switch (typeClass) {
                        case TypeClass.TypeClassStruct:
                            AddLiveWatch(expression.Name + "." + expressionItem.Name, accessmode, info);
                            continue;
                        case TypeClass.TypeClassPointer:
                            AddLiveWatch(expressionItem.Name, accessmode, info);
                            continue;
                        case TypeClass.TypeClassStructPointer:
                            // Without a parent the member is added as a top-level watch under the
                            // dotted name.
                            if (info != null) {
                                var traceDataInfo = info.Parent as TraceDataInfo;
                                if (traceDataInfo != null && traceDataInfo.Typeclass == TypeClass.TypeClassPointer) {
                                    AddLiveWatch("(" + expression.Name + ")." + expressionItem.Name, accessmode, info);
                                    continue;
                                }
                                AddLiveWatch(expression.Name + "." + expressionItem.Name, accessmode, info);
                            }
                            else {
                                AddLiveWatch(expression.Name + "." + expressionItem.Name, accessmode, null);
                            }
                            continue;
                        default:
                            AddLiveWatch(expression.Name + "." + expressionItem.Name, accessmode, info);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Intrusive is the default. Nonintrusive is chosen only when the session supports it and
        /// the options ask for it; missing options keep Intrusive.
        /// </summary>
        private static TraceSourceType SelectOptimalTraceSourceType(ICollection<TraceSourceType> types, OptionsDialog options)
        {
            TraceSourceType selectedType = TraceSourceType.Intrusive;
            if (types.Contains(TraceSourceType.Nonintrusive) && options != null && options.PreferNonintrusive) {
                selectedType = TraceSourceType.Nonintrusive;
            }
            return selectedType;
        }

        /// <summary>
        /// Only nonintrusive sources are checked. Tools matched by IsSeggerTool pass at once, and a
        /// missing frequency entry fails. A zero frequency triggers evaluation of the system clock
        /// variable and a dialog. For example, an evaluated 48000000 accepted with Yes is written
        /// into both the settings and the options, so later watches skip the question.
        /// </summary>
        private bool SourceSettingsAreOk(Dictionary<string, object> settings, TraceSourceType traceType,
                                                Target currentTarget)
        {
            if (traceType == TraceSourceType.Nonintrusive) {
                if (IsSeggerTool(currentTarget)) {
                    return true;
                }
                if (!settings.ContainsKey(LiveWatch.Resources.Frequency)) {
                    return false;
                }
                if ((ulong)settings[LiveWatch.Resources.Frequency] == 0) {
                    ulong frequency = GetFrequencyByEvaluatingSystemCoreClock();
                    IDialogService ids = ATServiceProvider.DialogService;
                    if (ids != null) {
                        string message;
                        if (frequency != 0) {
                            string message1 = "Core frequency should be specified at\n '" + LiveWatch.Resources.LiveWatchOptionsPath + "'\n\nEvaluating '" + LiveWatch.Resources.SystemCoreClock + "' indicates that this value could be '" + frequency + "'.\n This value might however be wrong if your clocks are not initialized." +
                                       "\n\nDo you want to use this value?";
                            if (ids.ShowDialog((System.Windows.Window)null, message1, "Specify core frequency", DialogButtonSet.YesNo) == DialogButton.Yes) {
                                settings[LiveWatch.Resources.Frequency] = frequency;
                                liveWatchOptions.CoreFrequency = frequency;
                                return true;
                            }
                            return false;
                        }
                        // No usable evaluated value leaves only an instruction to set the
                        // frequency in the options page, and the source is rejected.
                        message = "Core frequency must be specified at\n '" + LiveWatch.Resources.LiveWatchOptionsPath + "'";
                        ids.ShowDialog((System.Windows.Window)null, message);
                        return false;
                    }
                }
            }
            return true;
        }

        private ulong GetFrequencyByEvaluatingSystemCoreClock()
        {
            // The result is compared with a fixed constant; a match is reported as 0, which
            // SourceSettingsAreOk reads as no usable frequency.
            ulong frequency = CurrentTarget.EvalExpressionMaybeCode(LiveWatch.Resources.SystemCoreClock);
            if (frequency != 137438953456UL) {
                return frequency;
            }
            return 0;
        }

        private static bool IsSeggerTool(Target target)
        {
            // Both sides are lower-cased, so the tool-name test ignores case.
            if (target.ToolName.ToLower().Contains("sam-ice".ToLower()) ||
                target.ToolName.ToLower().Contains("jlink".ToLower())) {
                return true;
            }
            return false;
        }

        private static string GetFirstVariable(string variables)
        {
            // Empty pieces are kept: "a;b" gives "a", text without ';' is returned whole, and ";b"
            // gives an empty string.
            string[] wvars = variables.Split(new string[] { Delimiter }, StringSplitOptions.None);
            return wvars[0];
        }

        private ITraceSession CreateTraceSession()
        {
            // Session settings are gathered from the options first; with no options the dictionary
            // stays empty and SetProperties is skipped.
            var settings = new Dictionary<string, object>();
            AddSessionProperties(settings);
            if (TraceService == null) {
                return null;
            }
            // A session is tied to the current target, so it must be created after CurrentTarget
            // is resolved.
            ITraceSession session = TraceService.CreateSession(CurrentTarget);

            if (session == null) {
                Warning.Content = "Failed creating trace session";
                return null;
            }
            if (settings.Count > 0) {
                session.SetProperties(settings);
            }
            return session;
        }

        private void AddSessionProperties(Dictionary<string, object> sessionproperties)
        {
            // Copies the buffer, wrap, log-file and text-format options under fixed keys into a
            // fresh dictionary, so Add cannot meet a duplicate key.
            if (liveWatchOptions != null) {
                sessionproperties.Add("BufferSize", liveWatchOptions.BufferSize);
                sessionproperties.Add("WrapBuffer", liveWatchOptions.Wrap);
                sessionproperties.Add("LogToFile", liveWatchOptions.LogtoFile);
                sessionproperties.Add("LogFileName", liveWatchOptions.Filename);
                sessionproperties.Add("NewLineToken", liveWatchOptions.NewLine);
                sessionproperties.Add("Delimiter", liveWatchOptions.Delimiter);
                sessionproperties.Add("QuotationMarkBefore", liveWatchOptions.QuotationMarkBefore);
                sessionproperties.Add("QuotationMarkAfter", liveWatchOptions.QuotationMarkAfter);
            }
        }

        /// <summary>
        /// Fills the source properties for one variable. The traced address comes from the
        /// expression itself when the symbol name contains '*', otherwise from "&amp;" plus the
        /// expression. "Size" comes from sizeof on gdb targets, and otherwise from the length of
        /// the value bytes. The access mode is Write for "Write", Read for "Read", and unset for
        /// anything else.
        /// </summary>
        private void AddDefaultTraceSourceProperties(Dictionary<string, object> properties, ExpressionInfo exprInfo, SymbolInfo symbolInfo,
                                                     ValueInfo adrValue, string variable, string accessmode)
        {
            properties.Add(LiveWatch.Resources.DataTraceEventType, DataAccessType.Any);
            ulong locationAddress;

            if (symbolInfo.Name.Contains('*')) {
                locationAddress = CurrentTarget.EvalExpressionMaybeCode(variable);
            }
            else {
                locationAddress = CurrentTarget.EvalExpressionMaybeCode("&" + variable);
            }
            // On gdb avr8 targets, addresses in 0x800000 to 0x80FFFF are shifted down by 0x800000;
            // for example 0x800100 becomes 0x100.
            if (IsGdb() && CurrentTarget.Device.Architecture.ToLower().StartsWith("avr8")) {
                if ((locationAddress >= 0x800000UL) &&
                    locationAddress < 0x810000UL) {
                    locationAddress = locationAddress - 0x800000UL;
                }
            }

            try {
                // The address is stored as a decimal string, the form FindConflictingWatch
                // compares.
                properties.Add("Location", string.Format("{0}", locationAddress));
            }
            catch (Exception) {
                properties.Add("Location", "&" + variable);
            }
            properties.Add("Address", symbolInfo.Name);
            properties.Add("BreakpointType", BreakpointEventType.EventOnAddressRange);
            // SourceSettingsAreOk reads this value, and a zero there leads it to ask about the
            // core frequency.
            properties.Add(LiveWatch.Resources.Frequency, liveWatchOptions.CoreFrequency);
            if (IsGdb()) {
                // Overwrites the symbol's size and type class, which AddLiveWatch reads afterwards
                // for the new entry.
                symbolInfo.Size = GetSizeofVaribleforGdb(variable);
                symbolInfo.TypeClass = (int)GetDataTypeforGDB(exprInfo.Type);
                properties.Add("Size", symbolInfo.Size);
            }
            else {
                if (adrValue.Value != null) {
                    properties.Add("Size", adrValue.Value.GetLength(0));
                }
            }
            if (accessmode != null) {
                if (accessmode == "Write") {
                    properties["AccessMode"] = AccessMode.WriteAccess;
                    return;
                }
                if (accessmode == "Read") {
                    properties["AccessMode"] = AccessMode.ReadAccess;
                }
            }
        }

        /// <summary>
        /// Return closes the popup and puts the chosen name into the input box: appended after a
        /// scoped prefix, otherwise replacing the text. The caret then moves to the end. Escape
        /// only closes the popup.
        /// </summary>
        private void AutocompletePopupList_OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Return:
                    AutocompletePopup.IsOpen = false;
                    var lb = sender as ListBox;
                    if (lb == null || lb.SelectedItem == null) {
                        break;
                    }
                    if (Helpers.DoesExpressionContainScope(NewWatchValue.Text)) {
                        NewWatchValue.Text += lb.SelectedItem.ToString();
                    }
                    else {
                        NewWatchValue.Text = lb.SelectedItem.ToString();
                    }
                    NewWatchValue.CaretIndex = NewWatchValue.Text.Length;
                    NewWatchValue.Focus();
                    break;
                case Key.Escape:
                    AutocompletePopup.IsOpen = false;
                    NewWatchValue.Focus();
                    break;
            }
        }

        /// <summary>
        /// Unlike the Return key, double-click appends only when the text ends with "." or "-&gt;"
        /// and otherwise replaces it.
        /// </summary>
        private void AutocompletePopupList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AutocompletePopup.IsOpen = false;
            var lb = sender as ListBox;
            if (lb == null || lb.SelectedItem == null) {
                return;
            }
            if (NewWatchValue.Text.EndsWith(".") || NewWatchValue.Text.EndsWith("->")) {
                NewWatchValue.Text += lb.SelectedItem.ToString();
            }
            else {
                NewWatchValue.Text = lb.SelectedItem.ToString();
            }
            NewWatchValue.CaretIndex = NewWatchValue.Text.Length;
            NewWatchValue.Focus();
        }

        /// <summary>
        /// Copies the hex part of the entry's Address text, from the first "0x" to the next space
        /// or the end. For "0x0100 (data)" this copies "0x0100". Text without "0x" copies nothing.
        /// </summary>
        private void CopyAddress_Click(object sender, RoutedEventArgs e)
        {
            if (ListPoints.SelectedIndex == -1) {
                return;
            }
            var info = (TraceDataInfo)ListPoints.Items.GetItemAt(ListPoints.SelectedIndex);
            if (info != null) {
                string address = info.Address;
                int index = address.IndexOf("0x", StringComparison.Ordinal);
                if (index == -1) {
                    return;
                }
                int end = address.IndexOf(' ', index);

                if (end == -1) {
                    end = address.Length;
                }
                if (end > index) {
                    System.Windows.Forms.Clipboard.SetText(address.Substring(index, end - index));
                }
            }
        }

        private void DisplayChar_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedWatch != null) {
                // Each format handler only changes the selected entry's specifier and does nothing
                // without a selection.
                SelectedWatch.Formatspesifier = FormatSpecifiers.Singlechar;
            }
        }

        private void DisplayDecimal_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedWatch != null) {
                SelectedWatch.Formatspesifier = FormatSpecifiers.Signeddecimalinteger;
            }
        }

        private void DisplayHex_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedWatch != null) {
                SelectedWatch.Formatspesifier = FormatSpecifiers.Hexadecimalinteger;
            }
        }

        private void EnableButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var traceData = ((FrameworkElement)e.OriginalSource).DataContext as TraceDataInfo;
            // Reactivates only an entry that has a session but no source, so a repeated check does
            // not activate twice. Clearing draginfo keeps the click on the toggle from starting a
            // drag.
            if (traceData != null && (traceData.Session != null && traceData.Source == null)) {
                IStatus status;
                traceData.Source = traceData.Session.Activate(traceData.SourceType, traceData.Properties, out status);
                draginfo = null;
            }
        }

        private void EnableButton_OnUnChecked(object sender, RoutedEventArgs e)
        {
            var traceData = ((FrameworkElement)e.OriginalSource).DataContext as TraceDataInfo;
            // Deactivates only when a source exists and nulls it, matching the check in
            // EnableButton_OnChecked.
            if (traceData != null && (traceData.Session != null && traceData.Source != null)) {
                traceData.Session.Deactivate(traceData.Source);
                traceData.Source = null;
                draginfo = null;
            }
        }

        /// <summary>
        /// Concatenates the trace data of every watch whose breakpoint id is listed, in the order
        /// of the ids. The result is a list, empty when nothing matches.
        /// </summary>
        private List<IEventRecord> GetDataTraceFromDataPointIds(IEnumerable<string> dataTracePointsList, ulong start, ulong size)
        {
            var result = new List<IEventRecord>();

            foreach (string breakpoint in dataTracePointsList) {
                foreach (TraceDataInfo traceWatch in watched) {
                    if (traceWatch.BreakpointId.Equals(breakpoint)) {
                        result.AddRange(traceWatch.Session.GetTraceData(new Dictionary<string, object>(), start, size).ToList());
                    }
                }
            }
            return result;
        }

        private void ListPoints_OnSorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            // Sorting of the list is handled by the shared Sorter helper.
            Sorter.RegisterSorter(sender, e, ListPoints, Sorter.SortType.Watch);
        }

        private void LiveWatchMenu_Closed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets up the context menu. Edit items are enabled only in break mode, while ToggleHex
        /// stays enabled in both branches. The format items shown depend on the selected entry's
        /// type, and their check marks mirror its current specifier.
        /// </summary>
        private void LiveWatchMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (displayhex) {
                ToggleHex.IsChecked = true;
            }
            if (Dte != null && Dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode) {
                ToggleHex.IsEnabled = true;
                RemoveAll.IsEnabled = true;
                RemoveCurrent.IsEnabled = true;
                WatchPaste.IsEnabled = true;
                ShowHistory.IsEnabled = true;
            }
            else {
                ToggleHex.IsEnabled = true;
                RemoveAll.IsEnabled = false;
                RemoveCurrent.IsEnabled = false;
                WatchPaste.IsEnabled = false;
                ShowHistory.IsEnabled = false;
            }
            TraceDataInfo traceinfo;

            try {
                // With no selection GetItemAt(-1) throws an ArgumentException-derived error, and a
                // non-TraceDataInfo item throws InvalidCast; both just end the menu setup.
                traceinfo = (TraceDataInfo)ListPoints.Items.GetItemAt(ListPoints.SelectedIndex);
            }
            catch (ArgumentException) {
                return;
            }
            catch (InvalidCastException) {
                return;
            }

            foreach (TraceDataInfo traceDataInfo in watched) {
                if (traceDataInfo.Equals(traceinfo)) {
                    switch (traceDataInfo.Typeclass) {
                        case TypeClass.TypeClassChar:
                            DisplayFormat.Visibility = Visibility.Visible;
                            // A one-byte char offers char and decimal display. A wider char offers
                            // hex and decimal instead, and other non-integer types hide the format
                            // submenu.
                            if (traceDataInfo.Size == 1) {
                                DisplayChar.Visibility = Visibility.Visible;
                                DisplayHex.Visibility = Visibility.Collapsed;
                                DisplayDecimal.Visibility = Visibility.Visible;
                            }
                            else {
                                DisplayChar.Visibility = Visibility.Collapsed;
                                DisplayHex.Visibility = Visibility.Visible;
                                DisplayDecimal.Visibility = Visibility.Visible;
                            }
                            break;
                        case TypeClass.TypeClassInteger:
                            DisplayFormat.Visibility = Visibility.Visible;
                            DisplayChar.Visibility = Visibility.Collapsed;
                            DisplayHex.Visibility = Visibility.Visible;
                            DisplayDecimal.Visibility = Visibility.Visible;
                            break;
                        default:
                            DisplayFormat.Visibility = Visibility.Collapsed;
                            break;
                    }
                    switch (traceDataInfo.Formatspesifier) {
                        // Binary and octal leave the check marks as they were.
                        case FormatSpecifiers.Unsignedbinarynumber:
                            break;
                        case FormatSpecifiers.Unsignedoctalinteger:
                            break;
                        case FormatSpecifiers.Hexadecimalinteger:
                            DisplayHex.IsChecked = true;
                            DisplayDecimal.IsChecked = false;
                            break;
                        case FormatSpecifiers.Signeddecimalinteger:
                        case FormatSpecifiers.Usigneddecimalinteger:
                            DisplayHex.IsChecked = false;
                            DisplayChar.IsChecked = false;
                            DisplayDecimal.IsChecked = true;
                            break;
                        case FormatSpecifiers.Singlechar:
                            DisplayHex.IsChecked = false;
                            DisplayChar.IsChecked = true;
                            DisplayDecimal.IsChecked = false;
                            break;
                    }
                }
            }
        }

        private void MyToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void NewWatchValue_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Return:
                    // Return adds the typed text as a watch with "Write" access and clears the
                    // box; empty text is ignored.
                    string inputvalue = NewWatchValue.Text;
                    if (inputvalue.Length > 0) {
                        AddLiveWatch(inputvalue, "Write");
                        NewWatchValue.Text = string.Empty;
                    }
                    break;
                case Key.Space:
                    // Only Ctrl alone counts, so Ctrl+Shift+Space does not open the popup.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.Control) {
                        break;
                    }
                    ShowAutocompletePopup(NewWatchValue.GetRectFromCharacterIndex(NewWatchValue.CaretIndex, true));
                    break;
            }
        }

        /// <summary>
        /// Marks an entry as in local scope when the root of its expression, the part before the
        /// first "." or "-&gt;", matches a local of the current frame. For example "s.a" checks "s"
        /// and "p-&gt;x" checks "p". Without a stack frame the flags are left unchanged.
        /// </summary>
        private void RefreshWatchScope()
        {
            if ((Dte == null) || (Dte.Debugger == null) || (Dte.Debugger.CurrentStackFrame == null)) {
                return;
            }
            foreach (TraceDataInfo traceinfo in watched) {
                traceinfo.InLocalScope = false;
                string[] expop = traceinfo.Watched.Split(new string[] { ".", "->" }, StringSplitOptions.RemoveEmptyEntries);
                if (expop.Length == 0) {
                    return;
                }
                string expString = expop[0];
                foreach (Expression localVar in Dte.Debugger.CurrentStackFrame.Locals) {
                    if (localVar.Name == expString) {
                        traceinfo.InLocalScope = true;
                    }
                }
            }
        }

        private void RemoveAll_Click(object sender, RoutedEventArgs e)
        {
            var dte2 = (DTE)Package.GetGlobalService(typeof(DTE));
            // Removal of all watches is only allowed in break mode, matching the menu enabling.
            if (dte2.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode) {
                WatchDeleteAll();
            }
        }

        private void RemoveCurrent_Click(object sender, RoutedEventArgs e)
        {
            var dte2 = (DTE)Package.GetGlobalService(typeof(DTE));
            // Single removal, like removal of all, is limited to break mode.
            if (dte2.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode) {
                WatchDelete();
            }
        }

        private void ResetWarning()
        {
            // Every add attempt starts with a cleared warning, so only the latest message stays
            // visible.
            Warning.Content = string.Empty;
        }

        private void SetTracepointsOutOfScope()
        {
            foreach (TraceDataInfo traceinfo in watched) {
                // Used on entering run mode, when the current frame's locals can no longer be
                // relied on.
                traceinfo.InLocalScope = false;
            }
        }

        private void ShowAutocompletePopup(System.Windows.Rect placement)
        {
            // The candidate list is computed once from the current text. The first item is then
            // selected and the list focused, so arrow keys and Return reach
            // AutocompletePopupList_OnKeyDown.
            AutocompletePopupList.ItemsSource = AvailableVariables;
            AutocompletePopup.PlacementTarget = NewWatchValue;
            AutocompletePopup.PlacementRectangle = placement;
            AutocompletePopup.IsOpen = true;
            AutocompletePopupList.SelectedIndex = 0;
            AutocompletePopupList.Focus();
        }

        private void ShowHistory_Click(object sender, RoutedEventArgs e)
        {
            if (ListPoints.SelectedIndex == -1) {
                return;
            }
            // Needs a selection, then raises a command by group GUID and id through DTE, passing
            // no arguments.
            if (Dte != null) {
                Commands cmds = Dte.Commands;
                string guid = "{a5ad3c9a-fb9f-43fc-b788-b086ff340f28}";
                var custIn = (object)null;
                var custOut = (object)null;
                cmds.Raise(guid, 276, ref custIn, ref custOut);
            }
        }

        private void ShowSource_Checked(object sender, RoutedEventArgs e)
        {
            // Only one entry may follow its source: all flags are cleared before the selected
            // entry is marked.
            if (SelectedWatch != null) {
                foreach (TraceDataInfo traceDataInfo in watched) {
                    traceDataInfo.ShowSource = false;
                }
                SelectedWatch.ShowSource = true;
                showsource = true;
            }
        }

        private void ShowSource_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (TraceDataInfo traceDataInfo in watched) {
                // Unchecking clears every entry's flag and stops TimerUpdateSource from
                // navigating.
                traceDataInfo.ShowSource = false;
            }
            showsource = false;
        }

        private void TimerUpdateSource(object sender, EventArgs e)
        {
            // Navigation happens only when the address changed, so repeated ticks at the same
            // program counter do not keep moving the editor.
            if (showsource && currentsourceaddress != prevsourceaddress) {
                Helpers.ShowSource(Helpers.GetCodeLocationFromAddress(target, currentsourceaddress));
                prevsourceaddress = currentsourceaddress;
            }
        }

        /// <summary>
        /// For each enabled entry, asks its session for the newest single record and decodes the
        /// first data-trace record into Value. The program counter is recorded only for the
        /// ShowSource entry. An exception from one entry, such as one without a session, is caught
        /// so the others still update.
        /// </summary>
        private void TimerUpdateWatched(object sender, EventArgs e)
        {
            if (watched == null || watched.Count == 0) {
                return;
            }
            foreach (TraceDataInfo traceDataInfo in watched) {
                try {
                    if (!traceDataInfo.Enable) {
                        continue;
                    }
                    foreach (IEventRecord eventRecord in traceDataInfo.Session.GetLatestTraceData(new Dictionary<string, object>(), 1).ToList()) {
                        if (eventRecord.Type == EventRecordType.DataTrace) {
                            var eventItem = (IDataTraceEventRecord)eventRecord;
                            string value = ValueWatch.GetValue(eventItem.DataValue.ToArray(), traceDataInfo,
                                                               displayhex, IsLittleEndian);
                            // A null decode leaves the previous value shown.
                            if (value == null) {
                                break;
                            }
                            traceDataInfo.Value = value;
                            if (!traceDataInfo.ShowSource) {
                                break;
                            }
                            currentsourceaddress = eventItem.ProgramCounter;
                            break;
                        }
                    }
                }
                catch (Exception) {
                }
            }
            // Once the debugger is not running, both timers stop, so polling ends one tick after a
            // break or stop.
            if (Dte != null && (Dte.Debugger.CurrentMode != dbgDebugMode.dbgRunMode)) {
                if (sourceupdater != null && sourceupdater.IsEnabled) {
                    sourceupdater.Stop();
                }
                if (counter != null && counter.IsEnabled) {
                    counter.Stop();
                }
            }
        }

        private void ToggleHex_Checked(object sender, RoutedEventArgs e)
        {
            // Applies to later decodes by the timer, the export and history loads; values already
            // shown are not redone.
            displayhex = true;
        }

        private void ToggleHex_Unchecked(object sender, RoutedEventArgs e)
        {
            displayhex = false;
        }

        private void WatchPaste_Click(object sender, RoutedEventArgs e)
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data != null) {
                if (data.GetDataPresent(DataFormats.Text)) {
                    // Clipboard text is added like typed input; if it holds ';'-separated names,
                    // only the first is evaluated.
                    AddLiveWatch((string)data.GetData(DataFormats.Text), "Write");
                }
            }
        }

        /// <summary>
        /// Exports every trace event of the enabled watches. Each event becomes one ";" separated
        /// row per watch with its breakpoint id, under a header of time offset, cycle, program
        /// counter, address, name and value. A tab-separated copy of the same rows goes to the
        /// clipboard. The wait cursor is restored on every exit path.
        /// </summary>
        private void WriteToFile(string fileName)
        {
            if (watched == null || watched.Count == 0) {
                return;
            }
            var breakpointids = watched.Where(traceDataInfo => traceDataInfo.Enable).Select(traceDataInfo => traceDataInfo.BreakpointId).ToList();
            Cursor = System.Windows.Input.Cursors.Wait;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            List<IEventRecord> eventCollection = GetDataTraceFromDataPointIds(breakpointids, 0, 0);
            // No events means no file and no clipboard change, only the cursor reset.
            if (eventCollection == null || eventCollection.Count == 0) {
                Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                return;
            }
            var sb = new StringBuilder();
            var clipboardbuffer = new StringBuilder();
            sb.AppendLine("Millisecondsoffset;Cyclecounter;ProgramCounter;Address;Name;Value");
            clipboardbuffer.AppendLine("Millisecondsoffset\tCyclecounter\tProgramCounter\tAddress\tName\tValue");
            foreach (IEventRecord eventItem in eventCollection) {
                if (eventItem.Type == EventRecordType.DataTrace) {
                    var eventrecord = (IDataTraceEventRecord)eventItem;
                    var tracebuffer = new StringBuilder();
                    var clipbuffer = new StringBuilder();
                    foreach (TraceDataInfo traceDataInfo in watched) {
                        if (traceDataInfo.BreakpointId != eventrecord.Id) {
                            continue;
                        }
                        string value = ValueWatch.GetValue(eventrecord.DataValue.ToArray(), traceDataInfo, displayhex,
                                                           IsLittleEndian);
                        // Rows whose value cannot be decoded are left out of both outputs.
                        if (value == null) continue;
                        tracebuffer.Append(eventrecord.TimeOffsetMilliseconds);
                        tracebuffer.Append(Delimiter);
                        tracebuffer.Append(eventrecord.Cycle);
                        tracebuffer.Append(Delimiter);
                        tracebuffer.Append(eventrecord.ProgramCounter);
                        tracebuffer.Append(Delimiter);
                        tracebuffer.Append(traceDataInfo.Address);
                        tracebuffer.Append(Delimiter);
                        tracebuffer.Append(traceDataInfo.Watched);
                        tracebuffer.Append(Delimiter);
                        tracebuffer.Append(value);
                        sb.AppendLine(tracebuffer.ToString());
                        clipbuffer.Append(eventrecord.TimeOffsetMilliseconds);
                        clipbuffer.Append(TabDelimiter);
                        clipbuffer.Append(eventrecord.Cycle);
                        clipbuffer.Append(TabDelimiter);
                        clipbuffer.Append(eventrecord.ProgramCounter);
                        clipbuffer.Append(TabDelimiter);
                        clipbuffer.Append(traceDataInfo.Address);
                        clipbuffer.Append(TabDelimiter);
                        clipbuffer.Append(traceDataInfo.Watched);
                        clipbuffer.Append(TabDelimiter);
                        clipbuffer.Append(value);
                        clipboardbuffer.AppendLine(clipbuffer.ToString());
                    }
                }
            }
            try {
                // The clipboard is set before the file is written; a failure in either shows the
                // message and skips the other remaining step.
                System.Windows.Forms.Clipboard.SetText(clipboardbuffer.ToString());
                File.WriteAllText(fileName, sb.ToString());
            }
            catch (Exception ex) {
                Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.MessageBox.Show(ex.Message, "Error writing to file");
                return;
            }
            Cursor = System.Windows.Input.Cursors.Arrow;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }


        private void _DebuggerEvents_OnEnterBreakMode(dbgEventReason reason, ref dbgExecutionAction executionAction)
        {
            // Marks entries stopped, reloads the remembered history, then recomputes which entries
            // are local to the new frame.
            foreach (TraceDataInfo traceinfo in watched) {
                traceinfo.NotRunning = true;
            }
            AddHistory(null, null);
            RefreshWatchScope();
        }

        private void _DebuggerEvents_OnEnterDesignMode(dbgEventReason reason)
        {
            // Stops both timers, removes every watch with its session, drops the cached target
            // service and unchecks source following. The next debug session therefore starts from
            // an empty state.
            foreach (TraceDataInfo traceinfo in watched) {
                traceinfo.NotRunning = true;
            }

            if (sourceupdater != null && sourceupdater.IsEnabled) {
                sourceupdater.Stop();
            }
            if (counter != null && counter.IsEnabled) {
                counter.Stop();
            }
            WatchDeleteAll();
            targetService = null;
            livevalues.Clear();
            showsource = false;
            ShowSource.IsChecked = false;
        }

        private void _DebuggerEvents_OnEnterRunMode(dbgEventReason reason)
        {
            // Marks entries running and starts both timers. Scope flags are cleared because the
            // locals of the stopped frame no longer apply.
            foreach (TraceDataInfo traceinfo in watched) {
                traceinfo.NotRunning = false;
            }
            if (counter != null && !counter.IsEnabled) {
                counter.Start();
            }
            if (sourceupdater != null && !sourceupdater.IsEnabled) {
                sourceupdater.Start();
            }
            SetTracepointsOutOfScope();
        }

        private void ListPoints_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse-down only arms a drag when an entry is already selected.
            if (ListPoints.SelectedIndex == -1) {
                return;
            }
            draginfo = (TraceDataInfo)ListPoints.Items.GetItemAt(ListPoints.SelectedIndex);
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Starts a copy drag of the hex address of the armed entry once the left button has moved
        /// past the system drag distance. For example, from (100,20) to (106,20) diff.X is -6,
        /// compared with SystemParameters.MinimumHorizontalDragDistance. Moves with X below 50 and
        /// gdb targets never start a drag.
        /// </summary>
        private void ListPoints_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            if (mousePos.X < 50) {
                return;
            }
            Vector diff = startPoint - mousePos;
            if (draginfo == null) {
                return;
            }
            if (IsGdb()) {
                return;
            }
            if ((e.LeftButton == MouseButtonState.Pressed)
                && ((Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))) {
                foreach (TraceDataInfo traceinfo in watched) {
                    TraceDataInfo traceDataInfo = draginfo;
                    // Entries are matched to the dragged one by Expression text, and the address
                    // text is cut from "0x" to the next space as in CopyAddress_Click.
                    if (traceDataInfo == null || !traceinfo.Expression.Equals(traceDataInfo.Expression)) {
                        continue;
                    }
                    string address = traceinfo.Address;
                    int adrstart = address.IndexOf("0x", StringComparison.Ordinal);
                    if (adrstart == -1) {
                        return;
                    }
                    int adrend = address.IndexOf(' ', adrstart);
                    if (adrend == -1) {
                        adrend = address.Length;
                    }
                    if (adrend > adrstart) {
                        // The address is both placed on the clipboard and used as the drag
                        // payload; draginfo is cleared so one press starts one drag.
                        System.Windows.Forms.Clipboard.SetText(address.Substring(adrstart, adrend - adrstart));
                        var d = new DataObject(address.Substring(adrstart, adrend - adrstart));
                        System.Windows.DragDrop.DoDragDrop(MyToolWindow, d, DragDropEffects.Copy);
                        draginfo = null;
                    }
                }
            }
        }

        private void Watched_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            switch (action) {
                case NotifyCollectionChangedAction.Remove:
                    // A single removed entry has its session released. Clear raises Reset rather
                    // than Remove, so it is handled by WatchDeleteAll instead.
                    if (e.OldItems.Count == 1) {
                        var observedInfo = (TraceDataInfo)e.OldItems[0];
                        if (observedInfo != null) {
                            DestroySingleSession(observedInfo);
                        }
                    }
                    break;
            }
        }
    }
}
