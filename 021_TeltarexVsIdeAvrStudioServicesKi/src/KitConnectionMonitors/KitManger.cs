using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Jungo;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.DGI;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.HID;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.Jungo;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.Serial;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Serial;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors
{
    /// <summary>
    /// Class containig 
    /// <see cref="KitConnectionMonitor">KitConnectionMonitors</see>
    /// for different bus types like
    /// <see cref="SerialKitConnectionMonitor">serial</see>, 
    /// <see cref="HidKitConnectionMonitor">hid</see> 
    /// and <see cref="DgiKitConnectionMonitor">Dgi</see>.<br/>
    /// Monitors for the<br/>
    /// 1.kits being plugged, <br/>
    /// 2.already plugged kits.<br/>
    /// And notifies the respective Kit Services. 
    /// </summary>
    class KitManger : IDisposable
    {
        private static readonly IStatusReportService StatusService = ATServiceProvider.StatusService;
        #region private
        readonly List<IKit> _attachedKits = new List<IKit>();
        readonly List<KitConnectionMonitor> _kitConnectionMonitors = new List<KitConnectionMonitor>();
        readonly object _lock = new object();
        #endregion private

        /// <summary>
        /// This will raise events when a new Kit is attached or a already attched Kit is removed.
        /// </summary>
        public event EventHandler<KitConnectionStatusEventArgs<IKit>> OnKitConnectionModified = (s, e) => { };

        /// <summary>
        /// StartConnectionMonitors will initialize all the connnection monitors for different buses.
        /// And does the other foundation work for detection of the already plugged kits and the kits that are plugged after VS started.
        /// </summary>
        internal void StartConnectionMonitors()
        {
            _kitConnectionMonitors.Add(new SerialKitConnectionMonitor());
            _kitConnectionMonitors.Add(new HidKitConnectionMonitor());
            _kitConnectionMonitors.Add(new DgiKitConnectionMonitor());
            _kitConnectionMonitors.ForEach(kitConnectionMonitor =>
            {

                // The handler is subscribed before StartListening, because the serial monitor
                // raises events for already plugged kits while it starts.
                kitConnectionMonitor.KitConnectionModified += KitConnectionMonitorOnKitConnectionModified;
                // If one monitor fails to start, the failure is reported and the remaining
                // monitors are still started.
                try
                {
                    kitConnectionMonitor.StartListening();
                }
                catch (Exception e)
                {
                    var msg = string.Format("{0} NotStarted : {1}", kitConnectionMonitor.Name, e.Message);
                    IStatus status = new Status(ResultCode.Error, StatusSeverity.Error, msg);
                    StatusService.ReportStatus(status);
                }
            });
        }

        /// <summary>
        /// KitConnectionMonitorOnKitConnectionModified gets called whenever a connection monitor detects a kit on its bus. Depending on the KitInfo (i.e. details about the kit), process the notification.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="kitConnectionStatusEventArgs">The <see cref="KitConnectionStatusEventArgs{IKitInfo}"/> instance containing the connection status and the kit info.</param>
        private void KitConnectionMonitorOnKitConnectionModified(object sender, KitConnectionStatusEventArgs<IKitInfo> kitConnectionStatusEventArgs)
        {
            IKitInfo kitInfo = kitConnectionStatusEventArgs.T1;
            try
            {
                // A KitType not listed here falls through silently, with no kit created and no
                // status reported.
                switch (kitInfo.KitType)
                {

                    case KitType.Serial:
                        ProcessNotification(kitConnectionStatusEventArgs, (SerialKitInfo ki) => new SerialKit(ki));
                        break;
                    case KitType.Hid:
                        ProcessNotification(kitConnectionStatusEventArgs, (HIDKitInfo ki) => new HidKit(ki));
                        break;
                    case KitType.JungoUSB:
                        ProcessNotification(kitConnectionStatusEventArgs, (JungoKitInfo ki) => new JungoKit(ki));
                        break;
                    case KitType.Dgi:
                        ProcessNotification(kitConnectionStatusEventArgs, (DGIKitInfo ki) => new DgiKit(ki));
                        break;
				}
            }
            catch (MbedModeChangedException exception)
            {
                IStatus status = new Status(ResultCode.Error, StatusSeverity.Information, exception.Message);
                StatusService.ReportStatus(status);
            }
            catch (Exception exception)
            {
                // Because of operator precedence, the exception message is appended only in the
                // removed case. An attach failure reports just "Attached".
                var kitStatus = kitConnectionStatusEventArgs.Connected ? "Attached" : "Removed" + exception.Message;
                var msg = string.Format("Failed to update the information for {0} kit", kitStatus);
                IStatus status = new Status(ResultCode.Error, StatusSeverity.Error, msg);
                StatusService.ReportStatus(status);
            }
        }

        /// <summary>
        /// ProcessNotification method is used for creating the Kit type T implemenation from KitInfo information and then adding the Kit to the list of attached Kites.<br/>
        /// If the kit is disconnected then it will be removed from attached kits list and emits the event to the client.<br/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="kitConnectionStatusEventArgs">The <see cref="KitConnectionStatusEventArgs{IKitInfo}"/> instance containing the connection status and the kit info.</param>
        /// <param name="createKit">Converter from KitInfo to the respective KitType.</param>
        private void ProcessNotification<T>(KitConnectionStatusEventArgs<IKitInfo> kitConnectionStatusEventArgs, Func<T, IKit> createKit) where T : IKitInfo
        {
            if (kitConnectionStatusEventArgs.Connected == true)
            {
                // This cast throws InvalidCastException if the info's concrete type does not match
                // the KitType it reported. The caller reports that as a failed update.
                T kitInfo = (T)kitConnectionStatusEventArgs.T1;
                IKit kit = createKit(kitInfo);
                ((IConnectionInfo)kit).IsKitPresent = true;
                lock (_lock)
                {
                    // The kit is added even if a kit with the same serial number is already in the
                    // list, so a repeated attach leaves duplicates that FindKit later rejects.
                    _attachedKits.Add(kit);
                }
                // The event is raised outside the lock, so subscribers can call GetAttachedKits
                // without a deadlock, and the kit is already listed by the time they see it.
                OnKitConnectionModified(this, new KitConnectionStatusEventArgs<IKit>(kit, true));
            }
            else
            {
                IKit kit;
                lock (_lock)
                {
                    // Lookup and removal share one lock, so a concurrent attach or GetAttachedKits
                    // never sees the kit half removed.
                    kit = FindKit(kitConnectionStatusEventArgs.T1);
                    if(kit != null)
                    {
                        _attachedKits.Remove(kit);
                    }
                }
                // A removal for a kit that was never recorded, or was already removed, raises no
                // event.
                if (kit != null)
                {
                    ((IConnectionInfo)kit).IsKitPresent = false;
                    OnKitConnectionModified(this, new KitConnectionStatusEventArgs<IKit>(kit, false));
                }
            }
        }

        /// <summary>
        /// FindKit function will search for the given serial number in the attached kit list, returns reference to it if the serial number is registered else null
        /// </summary>
        /// <param name="iKitInfo">KitInfo containing the serial number</param>
        /// <returns>IKit reference if given serial number is registered else null.</returns>
        private IKit FindKit(IKitInfo iKitInfo)
        {
            // Kits are matched by serial number alone. Single() throws if two attached kits share
            // a serial number, so a duplicate fails the whole notification instead of removing one
            // of them.
            var kits = _attachedKits.FindAll(kit => kit.SerialNumber == iKitInfo.SerialNumber);
            return kits.Count > 0 ? kits.Single() : null;
        }


        /// <summary>
        /// This will Stop all the connection monitors started with "StartConnectionMonitors" method.
        /// </summary>
        internal void StopMonitoring()
        {
            _kitConnectionMonitors.ForEach(kitConnectionMonitor =>
            {
                // The handler is unsubscribed first, so that removals raised while a monitor shuts
                // down do not change the attached list during the close loop below.
                kitConnectionMonitor.KitConnectionModified -= KitConnectionMonitorOnKitConnectionModified;
                try
                {
                    kitConnectionMonitor.Dispose();
                }
                catch (Exception e)
                {
                    var msg = string.Format("{0} NotDisposed properly : {1}", kitConnectionMonitor.Name, e.Message);
                    IStatus status = new Status(ResultCode.Error, StatusSeverity.Error, msg);
                    StatusService.ReportStatus(status);
                }

            });
            // Clearing the list makes a second call, such as Dispose after StopMonitoring, a no-op
            // for the monitors.
            _kitConnectionMonitors.Clear();
            lock (_lock)
            {
                // Only CoreException is caught here. Any other exception from Close stops closing
                // the remaining kits and propagates to the caller.
                _attachedKits.ForEach(k =>
                {
                    try
                    {
                        k.Close();
                    }
                    catch (CoreException e)
                    {
                        IStatus status = new Status(ResultCode.Error, StatusSeverity.Error, "StopMonitoring failed (KitManager)", e);
                        StatusService.ReportStatus(status);
                    }
                });
            }
        }


        /// <summary>
        /// Will invoke the available Kits, which are attached and communicated with.
        /// </summary>
        /// <returns>All the IKits 'currently communicated with.</returns>
        internal List<IKit> GetAttachedKits()
        {
            lock (_lock)
            {
                // A copy is returned, so callers can enumerate it while monitors keep changing the
                // live list.
                return new List<IKit>(_attachedKits);
            }
        }


        /// <summary>
        /// Dispose the KitManger by stopping all the connection monitors.
        /// </summary>
        public void Dispose()
        {
            StopMonitoring();
        }


        /// <summary>
        /// SubscribeJungoKit will create a new KitConnectionMonitor for the custom Jungo USB device with given Vendor and Product Id and adds the subscribes the event.
        /// </summary>
        /// <param name="vendorID">Custom Vendor ID of the Jungo USB device</param>
        /// <param name="productId">Custom Product Id of Jungo USB device</param>
        internal void SubscribeJungoKit(ushort vendorID, ushort productId)
        {
            var jungoKitConnectionMonitor = new JungoKitConnectionMonitor() { ProductID = productId, VendorID = vendorID };
            // Each call adds another monitor, so calling this twice with the same IDs creates two
            // monitors that both report the same kits.
            _kitConnectionMonitors.Add(jungoKitConnectionMonitor);
            jungoKitConnectionMonitor.KitConnectionModified += KitConnectionMonitorOnKitConnectionModified;
            try
            {
                jungoKitConnectionMonitor.StartListening();
            }
            catch (Exception e)
            {
                var msg = string.Format("{0} NotStarted : {1}", jungoKitConnectionMonitor.Name, e.Message);
                IStatus status = new Status(ResultCode.Error, StatusSeverity.Error, msg);
                StatusService.ReportStatus(status);
            }

        }
    }
    /// <summary>
    /// The message event arguments.
    /// </summary>
    class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// The message.
        /// </summary>
        public Message Message { get; private set; }

        /// <summary>
        /// Creates a message event argument.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public MessageEventArgs(Message message)
        {
            this.Message = message;
        }
    }
}
