/*
 * View model behind the I/O tool window: it exposes a sorted, filterable list of peripherals and a
 * list of registers for the selected peripherals, and keeps register values current while the
 * debugger is stopped. Initialize must run before anything else; it creates the model and
 * controller and hooks the model's clear and load events and the controller's debug mode callback.
 * Selecting or expanding a peripheral gathers its RegisterInstance objects, rebuilds the register
 * rows only when that set changes, and queues value reads. A BackgroundWorker drains a shared,
 * locked queue until it is empty, so requests made while it runs are served by the same run.
 */
using ObvaFen.Services;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
   class IoViewModel : IIoViewModel, INotifyPropertyChanged
   {
      /// <summary>
      /// Set in Initialize to SelectedPeripheralChanged and OnPeripheralExpanded; peripheral rows
      /// report selection and expansion through these callbacks.
      /// </summary>
      public Action<GenericPeripheralViewModel> SelectedPeripheralsChanged { get; set; }
      public Action<GenericPeripheralViewModel> PeripheralExpanded { get; set; }

      #region member variables
      IIoModel m_model;
      IoController m_controller;
      string m_filter;
      BackgroundWorker m_registerBackgroundWorker;
      List<PeripheralViewModel> m_peripheralItems;
      ListSortDirection m_peripheralSortDirection = ListSortDirection.Ascending;
      ListSortDirection m_registerSortDirection = ListSortDirection.Ascending;
      /// <summary>
      /// Shared between the UI thread and the background worker; every read and write takes a lock
      /// on this list, and it never holds the same register twice.
      /// </summary>
      List<RegisterInstance> m_registerRefreshQueue = new List<RegisterInstance>();
      /// <summary>
      /// Current register rows; UpdateRegisterList replaces the whole list instead of editing it
      /// when the selected set changes.
      /// </summary>
      List<RegisterViewModel> m_registerItems = new List<RegisterViewModel>();
      string m_registerSortKey = "Address";
      string m_peripheralSortKey = "Header";
      IServiceProvider m_serviceProvider;
      bool m_displayAsHex = true;
      /// <summary>
      /// Counts debugger stops since the peripheral list was last built; SetupPeripherals resets it
      /// to 0.
      /// </summary>
      int m_debugStepNumber;
      private bool m_isDebugging;
      private bool m_isWorking;
      private double m_workProgress;
      ListCollectionView m_peripheralCollectionView;
      ListCollectionView m_registerCollectionView;
      IList<GenericPeripheralViewModel> m_selectedPeripheralItems;
      #endregion

      public int DebugStepNumber { get { return m_debugStepNumber; } set { m_debugStepNumber = value; NotifyPropertyChanged("DebugStepNumber"); } }

      /// <summary>
      /// Switching the format makes every register row and each of its child rows re-read its
      /// properties, so shown values change format at once.
      /// </summary>
      public bool DisplayAsHex
      {
         get { return m_displayAsHex; }
         set
         {
            m_displayAsHex = value;
            foreach (var registerViewModel in m_registerItems)
            {
               registerViewModel.UpdateProperties();
               foreach (var genericRegisterViewModel in registerViewModel.Children)
               {
                  genericRegisterViewModel.UpdateProperties();
               }
            }
            NotifyPropertyChanged("DisplayAsHex");
         }
      }


      #region constructor
      public IoViewModel()
      {

      }
      #endregion

      /// <summary>
      /// Order matters: SelectedPeripherals is set while the register rows are still empty, so its
      /// UpdateRegisterList call finds zero registers and changes nothing.
      /// </summary>
      public void Initialize(IServiceProvider sp)
      {
         m_serviceProvider = sp;
         var deviceAdapter = new DeviceAdapter(sp);

         SelectedPeripheralsChanged = SelectedPeripheralChanged;
         SelectedPeripherals = new List<GenericPeripheralViewModel>();
         PeripheralExpanded = OnPeripheralExpanded;
         m_model = new IoModel(sp);
         m_controller = new IoController(sp);

         // The worker must exist before the SetupPeripherals call below, since building the lists
         // can queue register reads.
         BackgroundWorkerInitialize();

         // Both a cleared and a newly loaded model rebuild the peripheral list; the sender
         // supplies the device name.
         Model.ClearModel += (o, e) => SetupPeripherals(o, e);
         Model.ModelLoaded += (o, e) => SetupPeripherals(o, e);

         m_controller.DebugModeChanged = new IoController.DebugModeChangedDelegate(DebugModeChanged);

         // Takes the current break state now, so a window opened while already stopped can read
         // values at once.
         IsDebugging = m_controller.IsDebugBreak;

         SetupPeripherals(null, null);
      }

      /// <summary>
      /// Only entering a break counts a step and reads values; leaving it just clears the flag,
      /// which makes later requests be ignored.
      /// </summary>
      private void DebugModeChanged()
      {
         IsDebugging = m_controller.IsDebugBreak;
         if (IsDebugging)
         {
            ++DebugStepNumber;
            RefreshValues();
         }
      }

      /// <summary>
      /// Queues every listed register; nothing happens outside a break because
      /// RequestRegisterUpdate returns early.
      /// </summary>
      public void RefreshValues()
      {
         var singleList = new List<RegisterInstance>();
         foreach(var registerItem in this.m_registerItems)
         {
            singleList.Add(registerItem.Register);
         }
         RequestRegisterUpdate(singleList);
      }

      public bool IsDebugging
      {
         get { return m_isDebugging; }
         set { m_isDebugging = value; NotifyPropertyChanged("IsDebugging"); }
      }

      public bool IsWorking
      {
         get { return m_isWorking; }
         private set { m_isWorking = value; NotifyPropertyChanged("IsWorking"); }
      }

      public IIoModel Model
      {
         get { return m_model; }
      }

      public double WorkProgress
      {
         get { return m_workProgress; }
         set { m_workProgress = value; NotifyPropertyChanged("WorkProgress"); }
      }

      #region UI bindings
      public ListCollectionView Peripherals
      {
         get { return m_peripheralCollectionView; }
         set { m_peripheralCollectionView = value; NotifyPropertyChanged("Peripherals"); }
      }

      public ListCollectionView Registers
      {
         get { return m_registerCollectionView; }
         set { m_registerCollectionView = value; NotifyPropertyChanged("Registers"); }
      }

      public IList<GenericPeripheralViewModel> SelectedPeripherals
      {
         get { return m_selectedPeripheralItems; }
         // Assigning a new selection rebuilds the register rows at once.
         set { m_selectedPeripheralItems = value; UpdateRegisterList(); NotifyPropertyChanged("SelectedPeripherals"); }
      }

      public string DeviceName { get; private set; }
      #endregion

      #region Background Register Update worker
      /// <summary>
      /// The worker reports progress and cannot be cancelled; once started, it runs until the queue
      /// is empty.
      /// </summary>
      private void BackgroundWorkerInitialize()
      {
         m_registerBackgroundWorker = new BackgroundWorker();
         m_registerBackgroundWorker.WorkerReportsProgress = true;
         m_registerBackgroundWorker.WorkerSupportsCancellation = false;
         m_registerBackgroundWorker.ProgressChanged += BackgroundWorkerProgressChanged;
         m_registerBackgroundWorker.RunWorkerCompleted += BackgroundWorkerRunWorkerCompleted;
         m_registerBackgroundWorker.DoWork += BackgroundWorkerProcess;
      }

      void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         WorkProgress = 100;
         IsWorking = false;
      }

      void BackgroundWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
      {
         WorkProgress = e.ProgressPercentage;
      }

      /// <summary>
      /// Each pass copies and clears the queue under the lock, reads registers without holding the
      /// lock so callers can keep queueing, and stops only when the queue is still empty under the
      /// lock. An empty copy skips the loop, so the zero count is never divided by.
      /// </summary>
      private void BackgroundWorkerProcess(object sender, DoWorkEventArgs e)
      {
         IsWorking = true;
         bool breakCondition = false;
         while (!breakCondition)
         {
            List<RegisterInstance> registerList;
            lock (m_registerRefreshQueue)
            {
               registerList = new List<RegisterInstance>(m_registerRefreshQueue);
               m_registerRefreshQueue.Clear();
            }

            double count = registerList.Count;
            double i = 0;
            foreach (var register in registerList)
            {
               // Progress is the share done before this register. Example: with 4 registers the
               // reports are 0, 25, 50 and 75; completion then sets 100.
               var percent = (int)(i * 100 / count);
               m_registerBackgroundWorker.ReportProgress(percent);
               m_controller.RefreshRegister(register);
               ++i;
            }

            lock (m_registerRefreshQueue)
            {
               if (m_registerRefreshQueue.Count == 0)
               {
                  breakCondition = true;
               }
            }
         }
      }
      #endregion

      /// <summary>
      /// Requests outside a break are dropped. Registers already waiting are not added again; if
      /// the worker is already running, its next pass picks up the new entries.
      /// </summary>
      public void RequestRegisterUpdate(List<RegisterInstance> registers)
      {
         if (!IsDebugging)
         {
            return;
         }

         lock (m_registerRefreshQueue)
         {
            foreach (var register in registers)
            {
               if (!m_registerRefreshQueue.Contains(register))
               {
                  m_registerRefreshQueue.Add(register);
               }
            }
         }
         if (m_registerBackgroundWorker.IsBusy)
         {
            return;
         }

         m_registerBackgroundWorker.RunWorkerAsync();
      }

      /// <summary>
      /// Checks each top-level row before its children and returns the first selected one, or null
      /// when nothing is selected.
      /// </summary>
      public GenericRegisterViewModel GetSelectedRegisterItem()
      {
         foreach (var item in m_registerItems)
         {
            if (item.IsSelected)
            {
               return item;
            }
            foreach (var child in item.Children)
            {
               if (child.IsSelected)
               {
                  return child;
               }
            }
         }
         return null;
      }

      public void SetDevice(string deviceName)
      {
      }

      /// <summary>
      /// Assigning the predicate again makes the view re-test every peripheral against the new
      /// text; Peripherals is set by Initialize, so this must come after it.
      /// </summary>
      public void SetFilter(string filter)
      {
         m_filter = filter;
         m_peripheralCollectionView.Filter = new Predicate<object>(FilterLogic);
      }

      /// <summary>
      /// The value is cast to uint, so bits above 32 are dropped. After the write, the register is
      /// queued for a read-back so the row shows the value the device holds.
      /// </summary>
      public void SetRegister(RegisterInstance register, ulong newValue)
      {
         m_controller.SetRegister(register, (uint)newValue);
         var singleList = new List<RegisterInstance>();
         singleList.Add(register);
         RequestRegisterUpdate(singleList);
      }

      #region Sorting
      /// <summary>
      /// Rebuilds the peripheral rows from the model, resets the step count and selection, and
      /// applies the current sort. DeviceName changes only when the sender is an IoModel, so Update
      /// keeps the previous name.
      /// </summary>
      private void SetupPeripherals(object sender, EventArgs e)
      {
         var ioModel = sender as IoModel;
         if (ioModel != null)
         {
            DeviceName = ioModel.DeviceName;
         }

         DebugStepNumber = 0;
         SelectedPeripherals.Clear();
         m_peripheralItems = new List<PeripheralViewModel>();

         foreach (var peripheralGroup in m_model.PeripheralGroups)
         {
            var newItem = new PeripheralViewModel(peripheralGroup);
            m_peripheralItems.Add(newItem);
         }

         var view = new ListCollectionView(m_peripheralItems);
         view.SortDescriptions.Add(new SortDescription(m_peripheralSortKey, m_peripheralSortDirection));
         Peripherals = view;
         // With the selection now empty, this clears any register rows that were shown.
         UpdateRegisterList();
      }

      /// <summary>
      /// Expanding a peripheral reads the registers it covers, without changing the selection.
      /// </summary>
      private void OnPeripheralExpanded(GenericPeripheralViewModel item)
      {
         var registers = this.GetRegisterInstances(new List<GenericPeripheralViewModel>() { item });
         RequestRegisterUpdate(registers);
      }

      /// <summary>
      /// Without Ctrl, all other selections are cleared first. A selected item is cleared too and
      /// then toggled back on, so a plain click always leaves just this item selected. With Ctrl,
      /// the click toggles only this item.
      /// </summary>
      private void SelectedPeripheralChanged(GenericPeripheralViewModel item)
      {
         if (!IsCtrlPressed)
         {
            foreach (var i in SelectedPeripherals)
            {
               i.IsSelected = false;
            }
            SelectedPeripherals.Clear();
         }
         item.IsSelected = !item.IsSelected;
         if (item.IsSelected)
         {
            SelectedPeripherals.Add(item);
         }
         else
         {
            SelectedPeripherals.Remove(item);
         }
         UpdateRegisterList();

         // For a bitfield, finds the matching bitfield under the register rows, selects it and
         // expands its register row; the search stops at the first match.
         if (item is PeripheralBitfieldViewModel)
         {
            bool found = false;
            foreach (var x in this.m_registerItems)
            {
               if (found)
               {
                  break;
               }
               foreach (var y in x.Children)
               {
                  var rbvm = y as RegisterBitfieldViewModel;
                  var pbvm = item as PeripheralBitfieldViewModel;
                  if (rbvm != null && pbvm != null && rbvm.Bitfield == pbvm.Bitfield)
                  {
                     found = true;
                     y.IsSelected = true;
                     x.IsExpanded = true;
                     break;
                  }
               }
            }
         }
      }

      private bool IsCtrlPressed
      {
         get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
      }

      /// <summary>
      /// A peripheral contributes the registers of all its groups at any depth, and a register
      /// group only its own registers. A bitfield directly under a peripheral contributes that
      /// peripheral's first group, but only if it has exactly one group. A bitfield inside a group
      /// row contributes that group's registers.
      /// </summary>
      private List<RegisterInstance> GetRegisterInstances(IEnumerable<GenericPeripheralViewModel> peripherals)
      {
         List<RegisterInstance> registerInstances = new List<RegisterInstance>();

         foreach (var item in peripherals)
         {
            if (item is PeripheralViewModel)
            {
               foreach (var registerGroup in (item as PeripheralViewModel).RegisterGroups)
               {
                  registerInstances.AddRange(this.GetRegistersInstancesFromRegisterGroup(registerGroup.RegisterGroup));
               }
            }
            else if (item is PeripheralBitfieldViewModel)
            {
               foreach (var peripheral in m_peripheralItems)
               {
                  if (peripheral.Items == null)
                  {
                     continue;
                  }
                  foreach (var peripheralItem in peripheral.Items)
                  {
                     if (peripheralItem == item)
                     {
                        if (peripheral.RegisterGroups.Count() == 1)
                        {
                           registerInstances.AddRange(peripheral.RegisterGroups.First().Registers);
                        }
                     }
                     else if (peripheralItem is RegisterGroupViewModel)
                     {
                        var tempRegisterInstance = peripheralItem as RegisterGroupViewModel;
                        foreach (var item2 in tempRegisterInstance.Items)
                        {
                           if (item2 == item)
                           {
                              registerInstances.AddRange(tempRegisterInstance.Registers);
                           }
                        }
                     }
                  }
               }
            }
            else if (item is RegisterGroupViewModel)
            {
               registerInstances.AddRange((item as RegisterGroupViewModel).Registers);
            }
         }

         // Cleanup the duplicates
         var tempHash = new HashSet<RegisterInstance>();
         foreach (var r in registerInstances)
         {
            tempHash.Add(r);
         }

         // The set removes registers gathered more than once; its order is not kept, and the
         // collection view's sort decides the shown order.
         registerInstances = new List<RegisterInstance>(tempHash);
         return registerInstances;
      }

      /// <summary>
      /// The selection counts as unchanged when the counts match and every current register is in
      /// the new set. Example: {A, B} to {B, A} keeps the rows and reads nothing; {A, B} to {A, C}
      /// fails on B, so the rows are replaced and read.
      /// </summary>
      private void UpdateRegisterList()
      {
         //clear out old registers
         var registers = this.GetRegisterInstances(this.SelectedPeripherals);

         // Check if anything new is selected
         var selectedRegisters = new HashSet<RegisterInstance>();
         foreach (var register in registers)
         {
            selectedRegisters.Add(register);
         }

         var privateList = new List<RegisterViewModel>();
         foreach (var register in registers)
         {
            var newItem = new RegisterViewModel(this, register);
            privateList.Add(newItem);
         }

         var sameSelectedRegisters = false;
         if (privateList.Count == m_registerItems.Count)
         {
            sameSelectedRegisters = true;
            foreach (var registerItem in this.m_registerItems)
            {
               if (!selectedRegisters.Contains(registerItem.Register))
               {
                  sameSelectedRegisters = false;
               }
            }
         }

         if (!sameSelectedRegisters)
         {
            m_registerItems = privateList;
            var view = new ListCollectionView(m_registerItems);
            view.SortDescriptions.Add(new SortDescription(m_registerSortKey, m_registerSortDirection));
            Registers = view;
            //update values
            RefreshValues();
         }
      }

      /// <summary>
      /// Flattens a group tree depth-first: the group's own registers first, then those of each
      /// child group in order.
      /// </summary>
      private List<RegisterInstance> GetRegistersInstancesFromRegisterGroup(RegisterGroupInstance rg)
      {
         var rgil = new List<RegisterInstance>();
         rgil.AddRange(rg.Registers);
         if (rg.RegisterGroups != null)
         {
            foreach (var rgi in rg.RegisterGroups)
            {
               rgil.AddRange(GetRegistersInstancesFromRegisterGroup(rgi));
            }
         }
         return rgil;
      }

      /// <summary>
      /// Fills the existing row list in place and sets the view field directly, so no change
      /// notification for Registers is raised.
      /// </summary>
      void SetupRegisters(List<RegisterInstance> registers)
      {
         m_registerItems.Clear();
         foreach (var register in registers)
         {
            var item = new RegisterViewModel(this, register);
            m_registerItems.Add(item);
         }
         var view = new ListCollectionView(m_registerItems);
         view.SortDescriptions.Add(new SortDescription(m_registerSortKey, m_registerSortDirection));
         m_registerCollectionView = view;

      }

      /// <summary>
      /// Sorting again by the current key flips the direction; a new key starts ascending.
      /// Inserting at position 0 makes this key primary while earlier descriptions remain as
      /// tie-breakers.
      /// </summary>
      public void SortPeripheralList(string key)
      {
         //set the sort direction
         if (key == m_peripheralSortKey)
         {
            m_peripheralSortDirection = m_peripheralSortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
         }
         else
         {
            m_peripheralSortDirection = ListSortDirection.Ascending; //set to ascending	
            m_peripheralSortKey = key;
         }
         m_peripheralCollectionView.SortDescriptions.Insert(0, new SortDescription(m_peripheralSortKey, m_peripheralSortDirection));
      }

      public void SortRegisterList(string key)
      {
         //set the sort direction
         if (key == m_registerSortKey)
         {
            m_registerSortDirection = m_registerSortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
         }
         else
         {
            m_registerSortDirection = ListSortDirection.Ascending; //set to ascending	
            m_registerSortKey = key;
         }

         // The register view stays null until a selection first produces a different register set,
         // so sorting before that only records the key and direction.
         if (m_registerCollectionView != null)
         {
            m_registerCollectionView.SortDescriptions.Insert(0, new SortDescription(m_registerSortKey, m_registerSortDirection));
         }
      }
      #endregion

      /// <summary>
      /// Rebuilds the peripheral list from the model as it is now, keeping the last device name.
      /// </summary>
      public void Update()
      {
         SetupPeripherals(null, null);
      }


      #region INotifyPropertyChanged

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      public void NotifyPropertyChanged(string propertyName)
      {
         // Copying the handler first means an unsubscribe between the check and the call cannot
         // leave it null.
         var handler = PropertyChanged;
         if (handler != null)
         {
            handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
         }
      }
      #endregion


      /// <summary>
      /// A peripheral passes when its header, any item header in its register groups at any depth,
      /// or any register short name contains the filter text, ignoring case. Objects of other kinds
      /// and peripherals without a header are rejected. An empty filter matches at index 0, so
      /// every peripheral with a header passes.
      /// </summary>
      bool FilterLogic(object o)
      {
         string s = null;
         if (o is PeripheralViewModel)
         {
            var peripheralViewModel = o as PeripheralViewModel;
            s = peripheralViewModel.Header;
            if (s == null)
            {
               return false;
            }
            if (s.IndexOf(m_filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
               return true;

            // The queue walks the group tree breadth-first; the first match found anywhere returns
            // at once.
            var queue = new Queue<RegisterGroupViewModel>(peripheralViewModel.RegisterGroups);
            while (queue.Count > 0)
            {
               var regGroup = queue.Dequeue();

               foreach (var regOrRegGroup in regGroup.Items)
               {
                  if (regOrRegGroup != null && regOrRegGroup.Header != null && regOrRegGroup.Header.IndexOf(m_filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                     return true;
               }
               foreach (var regOrRegGroup in regGroup.Items)
               {
                  var regGroup2 = regOrRegGroup as RegisterGroupViewModel;
                  if (regGroup2 != null)
                  {
                     queue.Enqueue(regGroup2);
                  }
               }
               if (regGroup.Registers != null)
               {
                  foreach (var reg in regGroup.Registers)
                  {
                     if (reg.Shortname.IndexOf(m_filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
                     {
                        return true;
                     }
                  }
               }
            }
         }
         return false;
      }

   }
}
