using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Management;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Serial;
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.Serial
{
    class SerialKitConnectionMonitor : KitConnectionMonitor
    {

        #region  private fields
        const string Win32USBCoTROLLERUSBQRYCondition = "TargetInstance ISA 'Win32_USBControllerdevice'";
        /// <summary>
        /// These fields are static, so every instance shares the same COM port list and WMI
        /// watchers. A second instance would replace the watchers of the first.
        /// </summary>
        static ObservableCollection<String> _comPortCollection = new ObservableCollection<String>();
        static readonly object _comPortLock = new object();
        static ManagementEventWatcher AttachUSBMgmtEventWatcher = null;
        static ManagementEventWatcher RemoveUSBMgmtEventWatcher = null;
        ManagementScope mgmtScope;
        private bool _disposed = false;
        #endregion private fields

        #region public overrides

        public SerialKitConnectionMonitor()
        {
            mgmtScope = new ManagementScope("root\\CIMV2");
        }
        public override string Name
        { get { return "SerialKitConnectionMonitor"; } }

        /// <summary>
        /// StartListening will enumerate all the COM ports on the system register and sign up for the event for device plugin and uplugged.
        /// </summary>
        public override void StartListening()
        {
            EnumerateComPorts();
            // The port list is filled before this subscription, so ports found at start-up are
            // reported once, by RaiseEventsForAlreadyAttachedKits, and not by the change handler
            // as well.
            _comPortCollection.CollectionChanged += ComPortsCollectionModified;
            InitalizeDeviceAddedQuery();
            InitalizeDeviceRemovedQuery();
            // This runs after the WMI watchers are started, so a port change in between can be
            // reported through the collection handler before this loop runs.
            RaiseEventsForAlreadyAttachedKits();

        }

        /// <summary>
        /// StopListening will stop the listening for the device plugin and unplugged events.
        /// </summary>
        public override void StopListening()
        {
            _comPortCollection.CollectionChanged -= ComPortsCollectionModified;
            // Clear comes after unsubscribing, so it raises a Reset that no handler here sees. No
            // removal events are sent for ports that were still listed.
            lock (_comPortLock)
            {
                _comPortCollection.Clear();
            }
            if (AttachUSBMgmtEventWatcher != null)
            {
                AttachUSBMgmtEventWatcher.EventArrived -= USBKitStatusChanged;
                AttachUSBMgmtEventWatcher.Stop();
            }
            if (RemoveUSBMgmtEventWatcher != null)
            {
                RemoveUSBMgmtEventWatcher.EventArrived -= USBKitStatusChanged;
                RemoveUSBMgmtEventWatcher.Stop();
            }
        }


        /// <summary>
        /// Returns the Kit which are already attached during the application initialization
        /// </summary>
        /// <returns> All the kit which are already attached before the application installed</returns>
        public override IEnumerable<IKitInfo> GetAttachedKitInfos()
        {
            lock (_comPortLock)
            {
                List<SerialKitInfo> ki = new List<SerialKitInfo>(_comPortCollection.Count);
                ki.AddRange(_comPortCollection.Select(comPort => new SerialKitInfo(comPort)));
                return ki;
            }
        }
        #endregion public overrides

        #region private functions
        /// <summary>
        /// Emits out the event for all the already enocountered kit which are situated in com ports.
        /// </summary>
        private void RaiseEventsForAlreadyAttachedKits()
        {
            lock (_comPortLock)
            {
                foreach (string comPort in _comPortCollection)
                {
                    OnKitConnectionModified(new SerialKitInfo(comPort), true);
                }
            }
        }

        /// <summary>
        /// EnumerateComPorts will checkup for the avaliable com ports and create a list for kits already attached.
        /// When this method is invoked for 2nd time it will sync up the current status of the com ports and the attached kits.
        /// </summary>
        static void EnumerateComPorts()
        {
            lock (_comPortLock)
            {
                var availableComPorts = SerialPort.GetPortNames();
                // ToList takes a snapshot, so ports can be removed without changing the collection
                // while it is enumerated. Each removal raises its own Remove event.
                _comPortCollection.ToList<String>().ForEach(x => { if (!availableComPorts.Contains(x)) _comPortCollection.Remove(x); });
                // Only ports that are not already listed are added. For example, going from COM1 and
                // COM3 to COM3 and COM4 raises one removal, COM1, and one addition, COM4.
                availableComPorts.ToList<String>().ForEach(x => { if (!_comPortCollection.Contains(x)) _comPortCollection.Add(x); });
            }
        }

        /// <summary>
        /// Creates the event to regostier when the Query Condition {@link Win32USBCoTROLLERUSBQRYCondition} for device status removed.
        /// </summary>
        private void InitalizeDeviceRemovedQuery()
        {
            WqlEventQuery mgmtUSBQuery = null;
            try
            {
                mgmtUSBQuery = new WqlEventQuery();
                mgmtUSBQuery.EventClassName = "__InstanceDeletionEvent";
                // WMI polls for USB controller device changes at most every 3 seconds, so a plug
                // or unplug can be reported up to about 3 seconds late.
                mgmtUSBQuery.WithinInterval = new TimeSpan(0, 0, 3);
                mgmtUSBQuery.Condition = Win32USBCoTROLLERUSBQRYCondition;

                // The deletion watcher is stored in the field named Attach. Both watchers share
                // one handler, so the naming makes no difference to behaviour.
                AttachUSBMgmtEventWatcher = new ManagementEventWatcher(mgmtScope, mgmtUSBQuery);
                AttachUSBMgmtEventWatcher.EventArrived += USBKitStatusChanged;
                AttachUSBMgmtEventWatcher.Start();
            }
            catch (Exception)
            {
                if (AttachUSBMgmtEventWatcher != null)
                    AttachUSBMgmtEventWatcher.Stop();
            }
        }


        /// <summary>
        /// Creates the event to regostier when the Query Condition {@link Win32USBCoTROLLERUSBQRYCondition} for device status added.
        /// </summary>
        private void InitalizeDeviceAddedQuery()
        {
            WqlEventQuery mgmtUSBQuery = null;
            try
            {

                mgmtUSBQuery = new WqlEventQuery();
                mgmtUSBQuery.EventClassName = "__InstanceCreationEvent";
                mgmtUSBQuery.WithinInterval = new TimeSpan(0, 0, 3);
                mgmtUSBQuery.Condition = Win32USBCoTROLLERUSBQRYCondition;
                RemoveUSBMgmtEventWatcher = new ManagementEventWatcher(mgmtScope, mgmtUSBQuery);
                RemoveUSBMgmtEventWatcher.EventArrived += USBKitStatusChanged;
                RemoveUSBMgmtEventWatcher.Start();

            }
            catch (Exception)
            {
                if (RemoveUSBMgmtEventWatcher != null)
                    RemoveUSBMgmtEventWatcher.Stop();
            }


        }

        /// <summary>
        /// Any USB controller change triggers a full rescan of the COM ports. The diff in
        /// EnumerateComPorts turns the rescan into per-port events.
        /// </summary>
        static void USBKitStatusChanged(object sender, EventArgs e)
        {
            EnumerateComPorts();
        }

        /// <summary>
        /// Event handler for Com port modification.With the modification it will create a list of plugged com port and its equivalent SerialKitInfo.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void ComPortsCollectionModified(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
        {

            if (eventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                eventArgs.NewItems.Cast<string>().ToList().ForEach(x =>
                                                                OnKitConnectionModified(new SerialKitInfo(x), true));
            }
            else if (eventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                eventArgs.OldItems.Cast<string>().ToList().ForEach(x =>

                                                            OnKitConnectionModified(new SerialKitInfo(x), false));
            }
        }

        #endregion private functions

        /// <summary>
        /// Dispose this instance. Called by Dispose() method from IDisposable interface.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    if (disposing)
                    {
                        StopListening();
                        if (AttachUSBMgmtEventWatcher != null)
                            AttachUSBMgmtEventWatcher.Dispose();
                        if (RemoveUSBMgmtEventWatcher != null)
                            RemoveUSBMgmtEventWatcher.Dispose();
                    }
                }
                finally
                {
                    _disposed = true;
                    // The flag is set and the base is disposed in finally, so a throwing
                    // StopListening still marks this instance disposed and cannot run twice.
                    base.Dispose(disposing);
                }
            }
        }
    }
}
