/*
 * Fills the device attributes that DeviceFilter compares, by asking the device service about the
 * name given to the constructor. The matching summary supplies name, family and subfamily. Pname
 * comes from any text after a colon and selects the processor that supplies core, vendor, FPU, MPU
 * and endianness. Dvariant is the first variant's order code. When the service or a matching
 * summary is missing, every property stays null.
 */
using System;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;

namespace Acme.DataModel.Model
{
    public class DeviceDetails : IDeviceDetails
    {
        /// <summary>
        /// All lookups run here, so the device service must be ready when the object is built for
        /// the properties to be filled.
        /// </summary>
        public DeviceDetails(string deviceName)
        {
            PopulateDetails(deviceName);
        }

        public string Dname { get; set; }
        public string Dfamily { get; set; }
        public string DsubFamily { get; set; }
        public string Dvariant { get; set; }
        public string Dcore { get; set; }
        public string Dvendor { get; set; }
        public string Dfpu { get; set; }
        public string Dmpu { get; set; }
        public string Dendian { get; set; }
        public string Pname { get; set; }
        
        private void PopulateDetails(string deviceName)
        {
            var deviceSummary = GetDeviceSummary(deviceName);
            if (deviceSummary == null)
            {
                return;
            }
            Dname = deviceSummary.Name;
            Dfamily = deviceSummary.Family;
            DsubFamily = deviceSummary.Subfamily;
            // Pname must be set before GetProcessor runs, because that method reads it to choose
            // the processor.
            Pname = GetPnameFromDeviceName(deviceName);

            var processor = GetProcessor(deviceSummary);
            if (processor != null)
            {
                Dcore = processor.Core;
                Dvendor = processor.Vendor;
                Dfpu = processor.Fpu;
                Dmpu = processor.Mpu;
                Dendian = processor.Endian;
            }
            // This is a separate lookup through GetDeviceFromName, and it reads index 0, so the
            // device needs at least one variant.
            Dvariant = GetDevice(deviceName).Variants[0].OrderCode;
        }

        private IDeviceSummary GetDeviceSummary(string deviceName)
        {
            var deviceService = ATServiceProvider.DeviceService;
            if (deviceService == null)
            {
                return null;
            }

            // Compares the whole given name with each summary name, ignoring case, and returns the
            // first match or null.
            return deviceService.GetDeviceSummaries().FirstOrDefault(deviceSummary => deviceSummary.Name.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase));
        }

        private IDevice GetDevice(string deviceName)
        {
            return ATServiceProvider.DeviceService.GetDeviceFromName(deviceName);
        }

        /// <summary>
        /// Returns everything after the first colon, for example "ABC:P1" gives "P1". A name with
        /// no colon gives an empty string.
        /// </summary>
        private string GetPnameFromDeviceName(string deviceName)
        {
            var start = deviceName.IndexOf(":", StringComparison.InvariantCulture);
            if (start < 0)
            {
                return string.Empty;
            }
            return deviceName.Substring(start + 1);
        }
        /// <summary>
        /// Prefers the first processor whose name equals Pname exactly. Otherwise, or when Pname is
        /// empty, it falls back to the first processor, or null when there are none.
        /// </summary>
        private IProcessor GetProcessor(IDeviceSummary summary)
        {
            if (!string.IsNullOrEmpty(Pname))
            {
                foreach (var processor in summary.Processors.Where(processor => processor.Name == Pname))
                {
                    return processor;
                }
            }
            return summary.Processors.FirstOrDefault();
        }
    }
}
