/*
 * Tracks which DGI kits are attached by registering a callback with DgiLibraryAPI and keeping a
 * list of DGIKitInfo entries that the callback updates. StartListening initializes the library,
 * which fills the notification handle, and then registers the callback. StopListening undoes both
 * in reverse order with the same handle and delegate. Each connect or disconnect changes the list
 * under a lock and then raises the base class connection event outside it, while
 * GetAttachedKitInfos hands out a copy of the list.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.DGI
{
    using System.Collections.Generic;
    using System.Linq;

    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI;

    internal class DgiKitConnectionMonitor : KitConnectionMonitor
    {
        /// <summary>
        /// Kept in a field for the monitor's lifetime, so the delegate given to native code stays
        /// reachable and the same instance can be passed again to unregister.
        /// </summary>
        private readonly DgiLibraryAPI.DeviceStatusChangedCallBack _deviceStatusChangedCallBack;

        private uint _notifyHndl;

        private bool _disposed = false;

        private readonly object _lock = new object();

        #region Constructor

        public DgiKitConnectionMonitor()
        {
            _deviceStatusChangedCallBack = DeviceStatusChangedCallBack;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get
            {
                return "DgiKitConnectionMonitor";
            }
        }

        #endregion
        #region Methods

        private readonly List<DGIKitInfo> _attachedDgiKitInfos = new List<DGIKitInfo>();

        public override void StartListening()
        {
            DgiLibraryAPI.Initialize(ref _notifyHndl);
            DgiLibraryAPI.RegisterForDeviceStatusChangeNotifications(_notifyHndl, _deviceStatusChangedCallBack);
        }

        public override void StopListening()
        {
            DgiLibraryAPI.UnRegisterForDeviceStatusChangeNotifications(_notifyHndl, _deviceStatusChangedCallBack);
            DgiLibraryAPI.UnInitialize(_notifyHndl);
        }

        public override IEnumerable<CommonInterfaces.IKitInfo> GetAttachedKitInfos()
        {
            lock (_lock)
            {
                // Returns a copy so callers can enumerate it while the callback keeps changing the
                // list.
                return new List<CommonInterfaces.IKitInfo>(_attachedDgiKitInfos);
            }
        }

        private void DeviceStatusChangedCallBack(string boardName, string boardSerial, bool connected)
        {
            if (connected)
            {
                DGIKitInfo kitDescription;
                lock (_lock)
                {
                    kitDescription = new DGIKitInfo(boardSerial, boardName);
                    // A connect for a serial that is already in the list adds another entry.
                    _attachedDgiKitInfos.Add(kitDescription);
                }
                
                OnKitConnectionModified(kitDescription, true);
            }
            else
            {
                DGIKitInfo removedKitInfo;
                lock (_lock)
                {
                    // Removes the first entry whose serial matches; First throws
                    // InvalidOperationException if no entry matches.
                    removedKitInfo = _attachedDgiKitInfos.FindAll(k => k.SerialNumber == boardSerial).First();
                    _attachedDgiKitInfos.Remove(removedKitInfo);
                }
                OnKitConnectionModified(removedKitInfo, false);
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
                        StopListening();
                    }
                }
                finally
                {
                    // Marked disposed in finally, so a StopListening that threw is not run again
                    // by a later Dispose.
                    _disposed = true;
                    base.Dispose(disposing);
                }
            }
        }

        #endregion
    }
}
