/*
 * Drives the processor view window. ProcessorViewModel builds an architecture-specific list of
 * register rows from the adapter and groups it for display. It refreshes every row when the
 * debugger context changes and when target register or memory notifications arrive, marshalled
 * onto the UI dispatcher, and it forwards frequency and cycle-counter changes to the stopwatch
 * row. ProcessorView binds to that model and writes edited values back when a value box loses
 * focus. It also manages row selection, resizes columns and opens the context menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Shell;
using TCF = Teltarex.VsIde.AvrStudio.Services.TargetService.TCF;


namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public sealed partial class ProcessorViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every view model shares one command instance.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "StopWatch")]
        public static ICommand StopWatchResetCommand = new RoutedCommand();

        /// <summary>
        /// Listens to register and memory events of the debug target. Register and memory changes
        /// both end in Refresh, while context add, change and remove events are ignored.
        /// </summary>
        private class ProcessorViewRefresher : TCF.Services.IRegistersListener, TCF.Services.IMemoryListener
        {
            private ProcessorViewModel m_viewmodel;

            /// <summary>
            /// Dispatcher of the thread that created the listener, used to run view updates there.
            /// </summary>
            private Dispatcher m_dispatcher;
        
            public ProcessorViewRefresher(ProcessorViewModel vm, Dispatcher threadDispatcher)
            {
                m_viewmodel = vm;
                m_dispatcher = threadDispatcher;
            }

            #region IRegistersListener Members

            public void ContextAdded(List<TCF.Services.IRegistersContext> obj)
            {
            }

            public void ContextChanged(List<TCF.Services.IRegistersContext> obj)
            {
            }

            public void ContextRemoved(List<string> obj)
            {
            }

            public void Refresh()
            {
                // BeginInvoke queues the work without blocking the notifying thread. IsDebugging
                // is checked when the delegate runs, so notifications queued just before
                // UnhookUpdates are dropped.
                m_dispatcher.BeginInvoke(new Action(
                  delegate
                  {
                      if (m_viewmodel.IsDebugging)
                      {
                          m_viewmodel.UpdateProcessorView();
                      }
                  }));
            }

            public void RegisterChanged(string contextId)
            {
                Refresh();
            }

            public void OnMemoryChanged(string contextId)
            {
                Refresh();
            }
            #endregion

        }

        /// <summary>
        /// Needed for cleanup
        /// </summary>
        private EnvDTE.DebuggerEvents m_debuggerEvents;
        private IProcessorModel m_model;
        private EnvDTE.DTE m_automationObject;
        private ProcessorViewRefresher m_listener;
        /// <summary>
        /// The target services the listener was added to, kept so the same listener can later be
        /// removed from them.
        /// </summary>
        private TCF.Internal.Services.Remote.RegistersProxy m_observer;
        private TCF.Services.IMemory m_memoryObserver;

        // Must be available to GUI, thusly, a property
        private List<ProcessorListEntry> m_registerList;
        /// <summary>
        /// Bound by the view. Assigning through the property raises a change notification, while
        /// CreateList fills the backing field directly.
        /// </summary>
        public List<ProcessorListEntry> RegisterList
        {
            get
            {
                return m_registerList;
            }
            set
            {
                m_registerList = value;
                NotifyPropertyChanged("RegisterList");
            }
        }

        public System.Windows.Data.ListCollectionView m_collectionView;
        /// <summary>
        /// Grouped view over RegisterList. It is null until the first successful CreateList and
        /// after debugging exits, and a null view forces UpdateProcessorView to rebuild.
        /// </summary>
        public System.Windows.Data.ListCollectionView RegisterCollectionList
        {
            get
            {
                return m_collectionView;
            }
            private set
            {
                m_collectionView = value;
                NotifyPropertyChanged("RegisterCollectionList");
            }
        }

        private bool m_isDebugging = false;

        private IProcessorAdapter Adapter
        {
            get
            {
                return m_model.Adapter;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProcessorViewModel(EnvDTE.DTE automationObject) : this(new ProcessorModel(), automationObject){}

        /// <summary>
        /// Architecture string the current list was built for. UpdateProcessorView rebuilds
        /// whenever GetDeviceArch returns something else.
        /// </summary>
        private string m_deviceType = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProcessorViewModel(IProcessorModel model, EnvDTE.DTE automation)
        {
            m_model = model;
            m_automationObject = automation;
            SetupEvents();

            // IsDebugging starts false, so the initial build happens here only if SetupEvents has
            // already turned it on.
            if (IsDebugging)
            {
                UpdateProcessorView();
            }
        }

        /// <summary>
        /// Hook up register updates when the user changes the context in the Debugger
        /// </summary>
        /// <param name="NewProcess"></param>
        /// <param name="NewProgram"></param>
        /// <param name="NewThread"></param>
        /// <param name="NewStackFrame"></param>
        public void OnDebugContextChanged(EnvDTE.Process NewProcess, EnvDTE.Program NewProgram, EnvDTE.Thread NewThread, EnvDTE.StackFrame NewStackFrame)
        {
            // The new process, program, thread and frame are not used; any context change re-hooks
            // and refreshes.
            HookUpdates();
        }

        private void HookUpdates()
        {
            IsDebugging = true;

            UpdateProcessorView();
            // A null property name tells WPF bindings that every property of the view model may
            // have changed.
            NotifyPropertyChanged(null);

            // Hook up resetting
            ITargetService service = ATServiceProvider.GetService<STargetService, ITargetService>();
            if (service != null)
            {
                DebugTarget tgt = service.GetCurrentTarget();
                if (tgt != null)
                {
                    // The previous listener is detached before a new one is created, so repeated
                    // context changes do not leave several listeners refreshing the view. A
                    // non-null m_listener implies both observers were set alongside it.
                    if (m_listener != null)
                    {
                        m_observer.RemoveListener(m_listener);
                        m_memoryObserver.RemoveListener(m_listener);
                    }
                    // CurrentDispatcher is the dispatcher of the thread running HookUpdates, so
                    // refreshes are posted back to that thread.
                    m_listener = new ProcessorViewRefresher(this, System.Windows.Threading.Dispatcher.CurrentDispatcher);
                    m_observer = tgt.RegistersProxy;
                    // Hook up a TCF observer for processor view updates
                    m_memoryObserver = tgt.Memory;
                    m_observer.AddListener(m_listener);
                    m_memoryObserver.AddListener(m_listener);
                }
            }
        }

        private void OnDebugModeStop(EnvDTE.dbgEventReason reason)
        {
            UnhookUpdates();
        }

        /// <summary>
        /// Guarded by m_listener, so a second call only resets IsDebugging. m_memoryObserver is
        /// left set and is overwritten by the next HookUpdates.
        /// </summary>
        private void UnhookUpdates()
        {
            IsDebugging = false;
            if (m_listener != null)
            {
                m_observer.RemoveListener(m_listener);
                m_memoryObserver.RemoveListener(m_listener);
                m_listener = null;
                m_observer = null;
            }
        }

        private void OnDebugModeExit(EnvDTE.dbgEventReason reason)
        {
            UnhookUpdates();
            // Clean up when VS is shutting down. Registers are not available after this.
            RegisterList = null;
            // Clearing the view makes the next UpdateProcessorView rebuild the list from scratch.
            RegisterCollectionList = null;
        }


        /// <summary>
        /// Main method for clearing the list and intializing it with complete register descriptions from the device.
        /// This method should only be run when a new device is launched.
        /// Afterwards, only the Update-methods should be run
        /// </summary>
        internal void CreateList()
        {
            // The cache must be loaded before entries are created. RegisterListEntry's constructor
            // asks IsWritable, which returns false with no cache and would mark every row
            // read-only.
            Adapter.Refresh();
            // GetDeviceArch also stores the device that the status entries and the CORTEX-M23
            // check read below. With no target it returns empty and the previous list stays in
            // place.
            string arch = m_model.GetDeviceArch();
            if (string.IsNullOrEmpty(arch))
                return;

            // GetDeviceArch returns "AVR8", "CORTEX" or "AVR32"; AVR32 takes the final else
            // branch.
            bool isAVR8 = arch == "AVR8";
            bool isCortex = arch == "CORTEX";

            m_registerList = new List<ProcessorListEntry>();

            // Add common registers:
            this.RegisterList.Add(new RegisterListEntry("PC", "Program Counter", m_model.Adapter) { IsWordAddress = isAVR8 });
            this.RegisterList.Add(new RegisterListEntry("SP", "Stack Pointer", m_model.Adapter));
            
            // X, Y and Z each show a register pair as one value, with the lower-numbered register
            // in the low bits.
            if (isAVR8)
            {
                // Some registry values are special in the AVR8, so they are added separately
                    this.RegisterList.Add(new CompositeRegisterListEntry("xregister", "X Register", new string[] { "R26", "R27" }, m_model.Adapter));
                    this.RegisterList.Add(new CompositeRegisterListEntry("yregister", "Y Register", new string[] { "R28", "R29" }, m_model.Adapter));
                    this.RegisterList.Add(new CompositeRegisterListEntry("zregister", "Z Register", new string[] { "R30", "R31" }, m_model.Adapter) );
            }
            else if (isCortex)
            {
                this.RegisterList.Add(new RegisterListEntry("LR", "Link Register", m_model.Adapter));
                this.RegisterList.Add(new RegisterListEntry("MSP", "Main stack pointer", m_model.Adapter));
                this.RegisterList.Add(new RegisterListEntry("PSP", "Process stack pointer", m_model.Adapter));

                this.RegisterList.Add(new RegisterListEntry("IPSR", "Interrupt Program Status", m_model.Adapter));
                this.RegisterList.Add(new RegisterListEntry("EPSR", "Execution Program Status", m_model.Adapter));

                this.RegisterList.Add(new RegisterListEntry("PRIMASK", "Priority Mask", m_model.Adapter));
                this.RegisterList.Add(new RegisterListEntry("FAULTMASK", "Fault Mask", m_model.Adapter));
                this.RegisterList.Add(new RegisterListEntry("BASEPRI", "Base Priority Mask", m_model.Adapter));

                // This is an exact, case-sensitive comparison, unlike the matching in
                // GetDeviceArch. The casts here and below require m_model to be a ProcessorModel.
                if (((ProcessorModel)m_model).Device.Architecture == "CORTEX-M23")
                {
                    this.RegisterList.Add(new RegisterListEntry("MSP_NS", "MSP_NS", m_model.Adapter, "Nonsecure"));
                    this.RegisterList.Add(new RegisterListEntry("PSP_NS", "PSP_NS", m_model.Adapter, "Nonsecure"));
                    this.RegisterList.Add(new RegisterListEntry("MSPLIM_NS", "MSPLIM_NS", m_model.Adapter, "Nonsecure"));
                    this.RegisterList.Add(new RegisterListEntry("PSPLIM_NS", "PSPLIM_NS", m_model.Adapter, "Nonsecure"));
                    this.RegisterList.Add(new RegisterListEntry("CFBP_NS", "CFBP_NS", m_model.Adapter, "Nonsecure"));

                    this.RegisterList.Add(new RegisterListEntry("MSP_S", "MSP_S", m_model.Adapter, "Secure"));
                    this.RegisterList.Add(new RegisterListEntry("PSP_S", "PSP_S", m_model.Adapter, "Secure"));
                    this.RegisterList.Add(new RegisterListEntry("MSPLIM_S", "MSPLIM_S", m_model.Adapter, "Secure"));
                    this.RegisterList.Add(new RegisterListEntry("PSPLIM_S", "PSPLIM_S", m_model.Adapter, "Secure"));
                    this.RegisterList.Add(new RegisterListEntry("CFBP_S", "CFBP_S", m_model.Adapter, "Secure"));
                }
                this.RegisterList.Add(new RegisterListEntry("CONTROL", "CONTROL", m_model.Adapter));

                // Cortex targets show APSR as their status register; AVR8 and AVR32 get SREG
                // below.
                var apsr = new StatusRegisterListEntry("APSR", "Status Register", ((ProcessorModel)m_model).Device, m_model.Adapter);
                this.RegisterList.Add(apsr);
            }
            else
            {
                this.RegisterList.Add(new RegisterListEntry("LR", "Link Register", m_model.Adapter));
            }

            if(!isCortex)
            {
                // AVR or AVR32
                var sreg = new StatusRegisterListEntry("SREG", "Status Register", ((ProcessorModel)m_model).Device, m_model.Adapter);
                this.RegisterList.Add(sreg);
            }

            // Add cycle counter and frequency
            

            // Cycle counter
            var counter = new RegisterListEntry("CYCLE_COUNTER", "Cycle Counter", m_model.Adapter);

            // Cycle counts are shown in decimal instead of the default hexadecimal.
            counter.NumberBase = 10;
            // Any property change on the counter, including Value, recomputes the stopwatch, which
            // divides the cycle count by the frequency.
            counter.PropertyChanged += cycleCounter_PropertyChanged;
            RegisterList.Add(counter);

            // Frequency
            var w = new FrequencyListEntry("freq", "Frequency", m_model.Adapter);
            // Frequency changes are pushed into the stopwatch. The constructor's initial value
            // raises no event here, since the stopwatch reads the saved frequency itself.
            w.PropertyChanged += freq_PropertyChanged;
            RegisterList.Add(w);

            // Add the virtual stopwatch
            RegisterList.Add(new StopWatchListEntry("stopwatch", "Stop Watch", m_model.Adapter));

            // Refreshed again before listing keys so the generic registers match the current
            // cache.
            Adapter.Refresh();
            // Add all 'normal' registers to a sorted list
            List<string> lstGenericKeys = m_model.Adapter.GetRegisterKeys().Where((k) => k.Substring(0,1).Equals("R")).ToList();
            // Default string order, not numeric: R0, R1, R10 ... R19, R2, R20.
            lstGenericKeys.Sort();

            // Prepend descriptive strings
            foreach (var key in lstGenericKeys)
            {
                // Every key starting with "R" becomes its own row in the "Registers" group, after
                // the special rows above.
                RegisterList.Add(new RegisterListEntry(key, key, m_model.Adapter, "Registers"));
            }

            m_collectionView = new System.Windows.Data.ListCollectionView(this.RegisterList);
            // Rows that share a Group value form one expander group in the view.
            m_collectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Group"));
        }

        /// <summary>
        /// Sender and arguments are ignored; every row keyed "stopwatch" is simply recomputed.
        /// </summary>
        void cycleCounter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // First find stopwatch and apply what has connected
            foreach (var entry in m_registerList)
            {
                if (entry.ContextKey.Equals("stopwatch"))
                {
                    entry.Update();
                }
            }
        }

        void freq_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only FrequencyListEntry senders are forwarded. The cast below assumes the
            // "stopwatch" row is a StopWatchListEntry, and SetFrequency ignores zero.
            FrequencyListEntry src = sender as FrequencyListEntry;
            if(null == src)
                return;

            // First find stopwatch and apply what has connected
            foreach (var entry in m_registerList)
            {
                if (entry.ContextKey.Equals("stopwatch"))
                {
                    (((StopWatchListEntry)entry)).SetFrequency(src.Value);
                    entry.Update();
                }
            }
        }


        /// <summary>
        /// Called from the constructor, from HookUpdates and from the listener's queued refresh.
        /// </summary>
        internal void UpdateProcessorView()
        {
            string arch = m_model.GetDeviceArch();
            // Rebuilds when the architecture changed since the last build or no view exists yet,
            // as after OnDebugModeExit.
            if ((arch != m_deviceType) || (null == m_collectionView))
            {
                m_deviceType = arch;
                CreateList();
            }

            // The cache is refreshed on every call, so existing rows read current values even
            // without a rebuild.
            Adapter.Refresh();

            // CreateList returns early when no architecture is known, which leaves no view to
            // update.
            if (null == m_collectionView)
                return;

            foreach (var oentry in m_collectionView)
            {
                ProcessorListEntry entry = oentry as ProcessorListEntry;
                if (null != entry)
                {
                    // Updating the cycle counter raises PropertyChanged, which already recomputes
                    // the stopwatch through cycleCounter_PropertyChanged. The stopwatch row is
                    // updated again in its own turn.
                    entry.Update();
                    if (entry.ContextKey.Equals("CYCLE_COUNTER"))
                    {
                        // The tooltip reflects whether the counter entry is enabled; null removes
                        // it.
                        if (!entry.IsEnabled)
                        {
                            entry.ToolTip = Resources.NoCycleCounter;
                        }
                        else
                        {
                            entry.ToolTip = null;
                        }
                    }
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            var handler = PropertyChanged;
            if (null != handler)
                handler(this, new PropertyChangedEventArgs(property));
        }

        public bool IsDebugging
        {
            get { return m_isDebugging; }
            // Bound by the view, and read by the listener to decide whether a queued refresh still
            // runs.
            set
            {
                m_isDebugging = value;
                NotifyPropertyChanged("IsDebugging");
            }
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for ProcessorView.xaml
    /// </summary>
    public partial class ProcessorView : UserControl, INotifyPropertyChanged
    {
        private ProcessorWindow m_parent;

        internal ProcessorViewModel ViewModel;

        /// <summary>
        /// InitializeComponent runs first so that processorList exists. The view model subscription
        /// resizes columns whenever RegisterCollectionList is reassigned, and DataContext is set
        /// last, after that wiring.
        /// </summary>
        public ProcessorView(ProcessorWindow parent)
        {
            m_parent = parent;
            this.InitializeComponent();
            EnvDTE.DTE dte = ShellServices.DTE();
            this.ViewModel = new ProcessorViewModel(dte);
            ViewModel.PropertyChanged += ((s, e) => { if (e.PropertyName == "RegisterCollectionList") AutoSizeColumns(); });
            this.DataContext = ViewModel; 
        }

        /// <summary>
        /// Expanders whose Tag renders as an empty string start expanded; others keep their XAML
        /// default.
        /// </summary>
        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            Expander exp = e.Source as Expander;
            if (null != exp)
            {
                if (exp.Tag != null )
                {
                    if (exp.Tag.ToString().Equals(string.Empty))
                    {
                        // Expand the general registers
                        exp.IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Return moves focus away, which raises the box's LostFocus and so commits the value
        /// through Tb_LostFocus.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Move focus to previous item when the user types enter in the textbox.
            // This triggers an update
            if (e.Key == Key.Return)
            {
                TextBox tb = sender as TextBox;
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
                tb.MoveFocus( request );
            }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// The row's entry travels in the TextBox Tag. Text is written only to enabled, writable
        /// rows, and each entry type parses it its own way; for example, RegisterListEntry reads
        /// "0x1F" as hex, "0b101" as binary, and anything else in its NumberBase.
        /// </summary>
        private void Tb_LostFocus(object sender, RoutedEventArgs e)
        {
            // Manually set values of textboxes
            TextBox tb = sender as TextBox;
            if (null != tb)
            {
                ProcessorListEntry entry = tb.Tag as ProcessorListEntry;
                if (null != entry)
                {
                    if (entry.IsEnabled && !entry.IsReadOnly)
                        entry.SetValue(tb.Text);
                }
            }
            // Clear cursor:
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
            tb.MoveFocus(request);
        }


        private void GridViewRowPresenter_GotFocus(object sender, RoutedEventArgs e)
        {
            var gridViewRowPresenter = sender as GridViewRowPresenter;
            if (gridViewRowPresenter != null)
            {
                // Only Ctrl alone extends the selection; Ctrl with Shift, or no modifier, replaces
                // it.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    this.processorList.SelectedItems.Add(gridViewRowPresenter.Content);
                }
                else
                {
                    this.processorList.SelectedItem = gridViewRowPresenter.Content;
                }
            }
        }

        /// <summary>
        /// A WPF column whose Width is already NaN does not re-measure when set to NaN again, so it
        /// is pinned to its ActualWidth first. Every column, fixed or auto, ends up auto-sized.
        /// </summary>
        public void AutoSizeColumns()
        {
            GridViewColumnCollection res = this.processorList.TryFindResource("processorViewHeaders") as GridViewColumnCollection;
            if (null != res)
            {
                foreach (var col in res)
                {
                    if (double.IsNaN(col.Width))
                    {
                        // Force size to be what it it is, then set it to automatic again
                        col.Width = col.ActualWidth;
                    }
                    col.Width = double.NaN;
                }
            }
        }

        private void ProcessorViewWindow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The parent window supplies the menu command service; without it the click is left
            // unhandled.
            OleMenuCommandService commandService = m_parent.MenuCommandService;
            if (commandService != null)
            {
                System.ComponentModel.Design.CommandID menuCommand = new System.ComponentModel.Design.CommandID(GuidList.guidContextMenuCmdSet, (int)0x100);
                // ShowContextMenu expects screen coordinates, so the click position relative to
                // this control is converted.
                Point p = PointToScreen(e.GetPosition(this));

                commandService.ShowContextMenu(menuCommand, (int)p.X, (int)p.Y);
                // Marking the event handled stops it from routing further.
                e.Handled = true;
            }
        }

    }

}
