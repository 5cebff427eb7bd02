/*
 * Provides an invisible form whose window procedure forwards every Windows message to
 * MessageArrived subscribers, serving as the target for device change notifications. StartTracking
 * registers the window for notifications about HID device interfaces and keeps the returned
 * handle, and StopTracking unregisters that handle. Exceptions thrown by subscribers or by default
 * message handling are caught in WndProc and reported to the status service.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors.HID
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using global::ObvaFen.Services;

    using DBT = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.DBT;
    using HID = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.HID;
    using User32 = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures.User32;

    internal class HidMessageForm : Form
    {
        #region Events

        /// <summary>
        /// Starts with an empty handler so WndProc can raise it without a null check.
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageArrived = (s, e) => { };

        #endregion

        #region Private variables

        private IContainer components = null;

        /// <summary>
        /// Set by StartTracking and passed to UnregisterDeviceNotification by StopTracking; it
        /// stays IntPtr.Zero if registration failed.
        /// </summary>
        private IntPtr _deviceNotificationHandle = IntPtr.Zero;

        #endregion

        #region Construction

        public HidMessageForm()
        {
            InitializeComponent();
        }

        private void HidMessageForm_Load(object sender, EventArgs e)
        {
            // Hides the form again on load, so it never stays visible.
            Hide();
        }

        protected override void WndProc(ref Message message)
        {
            try
            {
                // Subscribers see each message before default processing; if one throws,
                // base.WndProc is skipped for that message.
                MessageArrived(this, new MessageEventArgs(message));
                base.WndProc(ref message);
            }
            catch (Exception ex)
            {
                var status = new Status(1000, StatusSeverity.Error, "WndProc Failed", ex, "HidMessageForm");

                var statusService = ATServiceProvider.StatusService;
                statusService.ReportStatus(status);
            }
        }

        /// <summary>
        /// StartTracking
        /// Start tracking Windows messages for device changes.
        /// </summary>
        /// <returns>
        /// True on success, false on failure.
        /// </returns>
        public bool StartTracking()
        {
            var dbi = new DBT.DEV_BROADCAST_DEVICEINTERFACE();
            IntPtr buffer = IntPtr.Zero;
            try
            {
                // dbcc_size must hold the structure's marshaled size so Windows can read the
                // filter correctly.
                int size = Marshal.SizeOf(dbi);
                dbi.dbcc_size = size;
                dbi.dbcc_devicetype = 5; //// DBT_DEVTYP_DEVICEINTERFACE
                dbi.dbcc_reserved = 0;
                var advInterfaceClassGuid = Guid.Empty;

                //// Get the device interface GUID for HID devices.
                HID.HidD_GetHidGuid(ref advInterfaceClassGuid);

                dbi.dbcc_classguid = advInterfaceClassGuid;

                // The filter is copied into unmanaged memory because RegisterDeviceNotification
                // takes it as a pointer.
                buffer = Marshal.AllocHGlobal(size);

                Marshal.StructureToPtr(dbi, buffer, true);

                // Registered against this form's window handle, so notifications arrive as
                // messages in WndProc.
                _deviceNotificationHandle = User32.RegisterDeviceNotification(Handle,
                                                                              buffer,
                                                                              User32.DEVICE_NOTIFY_WINDOW_HANDLE);

                return (_deviceNotificationHandle != IntPtr.Zero);
            }
            finally
            {
                // The buffer is freed whether registration succeeded, failed or threw.
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }

        public bool StopTracking()
        {
            return User32.UnregisterDeviceNotification(_deviceNotificationHandle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(115, 26);
            ControlBox = false;
            Name = "HidMessageForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += HidMessageForm_Load;
            ResumeLayout(false);
        }

        #endregion
    }
}
