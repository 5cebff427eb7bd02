namespace ObvaFen.Services.Device
{
    /// <summary>
    /// Device facts looked up by device name.
    /// </summary>
    public static class DeviceUtils
    {
        /// <summary>
        /// The architecture of a device by its name, as the device service knows it; null when unknown.
        /// </summary>
        public static string GetArchitecture(string deviceName)
        {
            IDeviceSummary summary = ATServiceProvider.DeviceService == null ? null : ATServiceProvider.DeviceService.GetDeviceSummary(deviceName);
            return summary == null ? null : summary.Architecture;
        }
    }
}
