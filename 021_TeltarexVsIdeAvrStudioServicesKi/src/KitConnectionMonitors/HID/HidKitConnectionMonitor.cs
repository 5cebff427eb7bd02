/*
 * Tracks attached HID kits from Windows device change messages, received through a hidden
 * HidMessageForm created in the constructor. StartListening registers the form for HID interface
 * notifications, subscribes to its messages and then reports every HID kit already attached. This
 * way listeners see existing kits and new ones the same way. Arrival messages become HIDKitInfo
 * entries, and removal messages are matched by device path. Each change updates a list under a
 * lock and then raises the base class event outside it. Failures in starting, stopping or reading
 * kit details are reported to the status service instead of thrown.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.HID
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using global::ObvaFen.Services;

    using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement;

    using DBT = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.DBT;
    using HID = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.HID;
    using User32 = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.User32;

    internal class HidKitConnectionMonitor : KitConnectionMonitor
    {
        #region Constants, Fields & Properties

        private static readonly IStatusReportService StatusService = ATServiceProvider.StatusService;

        /// <summary>
        /// Owns the window that receives WM_DEVICECHANGE; it lives until Dispose closes it.
        /// </summary>
        private HidMessageForm _formHidMessage = null;

        private readonly object _lock = new object();

        private bool _disposed = false;

        #endregion

        #region Constructor

        public HidKitConnectionMonitor()
        {
            CreateHidMessageWindow();
        }

        #endregion

        #region Private methods

        private readonly List<HIDKitInfo> _attachedHidDevices = new List<HIDKitInfo>();

        private void CreateHidMessageWindow()
        {
            // Showing and then hiding the form creates its window handle, which StartTracking
            // registers, without leaving a window on screen.
            _formHidMessage = new HidMessageForm { Visible = false };
            _formHidMessage.Show();
            _formHidMessage.Hide();
        }

        private void _formHidMessage_MessageArrived(object sender, MessageEventArgs e)
        {
            // Messages that still arrive after Dispose are ignored.
            if (_disposed)
            {
                return;
            }

            if (e.Message.Msg == DBT.WM_DEVICECHANGE)
            {
                //// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363480(v=vs.85).aspx

                switch (e.Message.WParam.ToInt32())
                {
                    case DBT.DBT_DEVICEARRIVAL: //// The device has now been physically connected and its drivers loaded.
                    {
                        ProcessNewHidDeviceArrival(e.Message);
                        break;
                    }
                        
                    // Only arrival and complete removal are handled; every other device change
                    // message falls through the switch untouched.
                    case DBT.DBT_DEVICEREMOVECOMPLETE:
                    {
                        ProcessHidDeviceRemovalComplete(e.Message);
                        break;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (_formHidMessage != null)
                        {
                            // Listening stops before the form closes, while the notification
                            // handle still belongs to a live window.
                            StopListening();
                            _formHidMessage.Close();
                        }
                    }
                }
                finally
                {
                    _disposed = true;
                    base.Dispose(disposing);
                }
            }
        }

        #endregion

        #region IKitMonitor Members

        #region Properties

        public override string Name
        {
            get
            {
                return "HidKitConnectionMonitor";
            }
        }

        #endregion

        #region Methods

        public override void StartListening()
        {
            try
            {
                // Let Windows know that you want to receive connection and disconnection
                // notifications for devices that support a certain interface.
                _formHidMessage.StartTracking();

                // Hook up the MessageArrived event to get Windows messages containing possible newly connected HID device
                _formHidMessage.MessageArrived += _formHidMessage_MessageArrived;

                // Enumerate thru and send already attached HID devices
                IntializeAndRaiseEventsForAlreadyAttachedKits();
            }
            catch (Exception ex)
            {
                var status = new Status(1000, StatusSeverity.Error, "Start listening for HID Connection notifications Failed", ex, "HidKitConnectionMonitor");

                StatusService.ReportStatus(status);
            }
        }

        public override void StopListening()
        {
            try
            {
                _formHidMessage.MessageArrived -= _formHidMessage_MessageArrived;
                _formHidMessage.StopTracking();
            }
            catch (Exception ex)
            {
                var status = new Status(1000, StatusSeverity.Error, "Stop listening for HID Connection notifications Failed", ex, "HidKitConnectionMonitor");

                StatusService.ReportStatus(status);
            }
        }

        private void IntializeAndRaiseEventsForAlreadyAttachedKits()
        {
            // Each kit already attached is added and announced one at a time, in the same way as a
            // kit that has just arrived.
            List<HIDKitInfo> alreadyAttachedHidKits = Utilities.GetAllAttachedHidKitInfos();
            foreach (var attachedKit in alreadyAttachedHidKits)
            {
                lock (_lock)
                {
                    _attachedHidDevices.Add(attachedKit);
                }

                OnKitConnectionModified(attachedKit, true);   
            }
        }

        public override IEnumerable<Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces.IKitInfo> GetAttachedKitInfos()
        {
            lock (_lock)
            {
                // A copy, so callers can enumerate it while messages keep changing the list.
                return new List<CommonInterfaces.IKitInfo>(_attachedHidDevices);
            }
        }

        private void ProcessNewHidDeviceArrival(Message message)
        {
            //// Got a WM_DEVICECHANGE with DBT_DEVICEARRIVAL
            //// Report the new kit to the listeners
        
            HIDKitInfo hidKitDescription = GetkitDescription(message);

            // A null description means the lookup failed or found nothing, so nothing is added or
            // announced.
            if (hidKitDescription != null)
            {
                lock (_lock)
                {
                    _attachedHidDevices.Add(hidKitDescription);
                }
                  
                this.OnKitConnectionModified(hidKitDescription, true);
            }
        }

        private void ProcessHidDeviceRemovalComplete(Message message)
        {
            //// Got a WM_DEVICECHANGE with DBT_DEVICEREMOVECOMPLETE
            //// Report the removal to the listeners

            string deviceRemovalPath = Utilities.GetDevicePath(message.LParam);

            HIDKitInfo removedHidKit = null;

            // A removal without a usable device path changes nothing and raises no event.
            if (!string.IsNullOrWhiteSpace(deviceRemovalPath))
            {
                lock(_lock)
                {
                    // retain existing reference
                    var list = _attachedHidDevices.FindAll(k => string.Equals(k.DevicePath, deviceRemovalPath, StringComparison.InvariantCultureIgnoreCase));
                    // Paths are compared ignoring case. SingleOrDefault gives null when nothing
                    // matches, and then Remove does nothing. If two entries share the path it
                    // throws, and because this runs inside HidMessageForm.WndProc, that exception
                    // is reported there.
                    removedHidKit = list.SingleOrDefault();
                    _attachedHidDevices.Remove(removedHidKit);
                }
            }

            // Listeners are told only when a tracked kit was actually found and removed.
            if (removedHidKit != null)
            {
                OnKitConnectionModified(removedHidKit, false);
            }
        }
        #endregion

        #region Private methods

        private HIDKitInfo GetkitDescription(Message message)
        {
            HIDKitInfo attachedKitDescription = null;
            try
            {
                // Exceptions from reading the device details are reported below and leave the
                // result null.
                attachedKitDescription = Utilities.GetHidKitInfo(message.LParam);
            }
            catch (Exception ex)
            {
                var status = new Status(1000, StatusSeverity.Error, "Unexpected error while retrieving ConnectedKitDetails.", ex, "HidKitConnectionMonitor");

                StatusService.ReportStatus(status);
            }

            return attachedKitDescription;
        }

        #endregion

        #endregion
    }
}
