using System.Collections.Generic;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.Jungo;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.Jungo
{
    /// <summary>
    ///Jungo specific monitor.
    /// </summary>
    class JungoKitConnectionMonitor : KitConnectionMonitor
    {
        public ushort VendorID;
        public ushort ProductID;
        global::JungoInterfaces.IJungoDeviceManager _jungodeviceManager;
        List<JungoKitInfo> kitInfoCollection;

        #region public overrides
        /// <summary>
        /// Initializes a new instance of the <see cref="JungoKitConnectionMonitor" /> class.
        /// </summary>
        public JungoKitConnectionMonitor()
        {
            kitInfoCollection = new List<JungoKitInfo>();
            Microsoft.VisualStudio.ComponentModelHost.IComponentModel componentModel =
                Microsoft.VisualStudio.Shell.Package.GetGlobalService(
                  typeof(Microsoft.VisualStudio.ComponentModelHost.SComponentModel)) as Microsoft.VisualStudio.ComponentModelHost.IComponentModel;
            // Without the component model service, _jungodeviceManager stays null, and
            // StartListening and StopListening then throw NullReferenceException.
            if (componentModel != null)
            {

                // FirstOrDefault returns null when no extension is exported, and the subscription
                // is then skipped.
                _jungodeviceManager = componentModel.GetExtensions<global::JungoInterfaces.IJungoDeviceManager>().FirstOrDefault();
                if (_jungodeviceManager != null)
                {
                    _jungodeviceManager.OnKitAttached += OnJungodeviceManager_OnKitAttached;
                    _jungodeviceManager.OnKitDetached += OnJungodeviceManager_OnKitDetached;
                }
            }
        }

        /// <summary>
        /// Called when [jungodevice manager_ on kit detached].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="global::JungoInterfaces.JungoEventArgs"/> instance containing the event data.</param>
        private void OnJungodeviceManager_OnKitDetached(object sender, global::JungoInterfaces.JungoEventArgs e)
        {
            global::JungoInterfaces.IJungoDevice jungoDevice = e.Device;
            JungoKitInfo jungoKitinfo = new JungoKitInfo(jungoDevice.VendorId, jungoDevice.ProductId, jungoDevice.DeviceName, jungoDevice.SerialNumber, jungoDevice);
            // Find returns null when the serial number is unknown. Remove(null) then does nothing,
            // and the detach event is still raised.
            JungoKitInfo kitInfo = this.kitInfoCollection.Find((kit) =>
            {
                return kit.SerialNumber == jungoKitinfo.SerialNumber;
            });
            this.kitInfoCollection.Remove(kitInfo);
            OnKitConnectionModified(jungoKitinfo, false);
        }

        /// <summary>
        /// Called when [jungodevice manager_ on kit attached].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="global::JungoInterfaces.JungoEventArgs"/> instance containing the event data.</param>
        private void OnJungodeviceManager_OnKitAttached(object sender, global::JungoInterfaces.JungoEventArgs e)
        {
            global::JungoInterfaces.IJungoDevice jungoDevice = e.Device;
            JungoKitInfo jungoKitinfo = new JungoKitInfo(jungoDevice.VendorId, jungoDevice.ProductId, jungoDevice.DeviceName, jungoDevice.SerialNumber, jungoDevice);
            // Every attach is appended even if the serial number is already present. Detach
            // removes only the first match.
            this.kitInfoCollection.Add(jungoKitinfo);
            OnKitConnectionModified(jungoKitinfo, true);
        }

        /// <summary>
        /// Gets Name of the Connection Monitor.
        /// </summary>
        public override string Name
        { get { return "JungoKitConnectionMonitor"; } }

        /// <summary>
        /// StartListening will create the event for device plugge in and unplug.
        /// </summary>
        public override void StartListening()
        {
            _jungodeviceManager.CreateJungoDeviceManager(VendorID, ProductID);
        }

        /// <summary>
        /// StopListening will stop the listening for the device plugin and unplugged events.
        /// </summary>
        public override void StopListening()
        {
            // This disposes the shared device manager itself, so this monitor cannot be restarted
            // afterwards.
            _jungodeviceManager.Dispose();
        }

        /// <summary>
        /// Returns the Kit which are already attached during the application initialization..
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<IKitInfo> GetAttachedKitInfos()
        {
            // The live list is returned, so attach or detach callbacks can change it while a
            // caller enumerates it.
            return this.kitInfoCollection;
        }
        #endregion
    }
}
