#region using

using System.ComponentModel;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    /// <summary>
    /// Event arguments which encapsulates device selection related information.
    /// </summary>
    public class DeviceSelectionChangedEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Constructor to get device information.
        /// </summary>
        /// <param name="device"></param>
        public DeviceSelectionChangedEventArgs(string device)
        {
            // The name is stored as given. Null or empty is not rejected here, so handlers check
            // it themselves, as the device page does.
            this.SelectedDevice = device;
        }

        /// <summary>
        /// Device name
        /// </summary>
        public string SelectedDevice { get; internal set; }

        /// <summary>
        /// Set this variable to disallow the device selection change operation
        /// </summary>
        public string DeviceChangeCancelMessage { get; set; }
    }
}
