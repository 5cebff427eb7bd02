/*
 * Holds the peripheral groups of one device for the IO view and rebuilds them on request.
 * ReloadPeripherals records the device name, then clears the current collection and raises
 * ClearModel. It then fetches the device's peripherals through a DeviceAdapter into a new
 * collection and raises ModelLoaded.
 */
using System;
using System.Collections.ObjectModel;
using Teltarex.VsIde.AvrStudio.Debugging.IoView.Services;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal class IoModel : IIoModel
    {
        #region Members
        
        private DeviceAdapter m_deviceAdapter;
        private IServiceProvider m_serviceProvider;
        #endregion // Members

        #region Properties

        public ObservableCollection<Peripheral> PeripheralGroups
        {
            get;
            set;
        }

        internal IoView View
        {
            get;
            set;
        }
        internal IoController Controller
        {
            get;
            set;
        }

        #endregion // Properties

        #region Event-Handler

        public event EventHandler ClearModel;
        public event EventHandler ModelLoaded;
        /// <summary>
        /// The Device-Name of the current opend Registers.
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// A new Model with the given Service-Provider.
        /// </summary>
        /// <param name="sp">The Service-Provider.</param>
        public IoModel(IServiceProvider sp)
        {
            m_serviceProvider = sp;
            m_deviceAdapter = new DeviceAdapter(sp);
            // Starts with an empty collection so PeripheralGroups is not null before the first
            // reload.
            PeripheralGroups = new ObservableCollection<Peripheral>();
        }

        #endregion // Event-Handler

        #region Event-Invokers

        /// <summary>
        /// Reloads the Peripheral Collection.
        /// </summary>
        /// <param name="device">The device.</param>
        public void ReloadPeripherals(string device)
        {
            DeviceName = device;
            // Order matters: ClearModel fires with an already empty collection, and ModelLoaded
            // fires only after PeripheralGroups holds the new instance.
            OnClearModel();
            SetupPeripherals(device);
            OnModelLoaded();
        }

        private void OnModelLoaded()
        {
            if (ModelLoaded != null)
            {
                ModelLoaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clears the Model and fires the Clear-Event.
        /// </summary>
        internal void OnClearModel()
        {
            PeripheralGroups.Clear();
            if (ClearModel != null)
            {
                ClearModel(this, new EventArgs());
            }
        }

        #endregion // Event-Invokers

        #region Methods (Setup)

        /// <summary>
        /// Setup of the Peripheral collection.
        /// </summary>
        /// <param name="device">The device.</param>
        private void SetupPeripherals(string device)
        {
            var temp = m_deviceAdapter.GetPeripheralsFromDevice(device);
            var ret = new ObservableCollection<Peripheral>(temp);
            // The property receives a new collection instead of refilling the old one, so a
            // listener bound to the previous instance keeps seeing it empty and must re-read
            // PeripheralGroups after ModelLoaded.
            PeripheralGroups = ret;
        }

        #endregion // Methods (Setup)
    }
}
