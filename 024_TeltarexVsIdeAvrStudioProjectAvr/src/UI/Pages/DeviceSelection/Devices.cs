/*
 * Holds device summaries from the device service in an observable collection that a WPF view can
 * bind to. Load appends every summary the service returns, and GetDevice looks one up by name.
 */
using System;
using System.Linq;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI.Pages.DeviceSelection
{
  /// <summary>
  /// Device Model that sources from <see cref="IDeviceService"/>
  /// </summary>
  public class Devices : System.Collections.ObjectModel.ObservableCollection<IDeviceSummary>
  {
    internal const string NotAvailable = "N/A";
    private const int OneMegaHertz = 1000000;

    public global::ObvaFen.Services.Device.IDeviceSummary GetDevice(string deviceName)
    {
      // Case-insensitive name match; returns the first hit, or null when none matches.
      return this.Where(d => string.Equals(d.Name, deviceName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
    }

    public void Load()
    {
      IDeviceInfoService deviceInfoService = global::ObvaFen.Services.ATServiceProvider.DeviceService;
      if (deviceInfoService == null)
      {
        // A missing service throws before anything is added.
        throw new Exception();
      }

      foreach (var deviceSummary in deviceInfoService.GetDeviceSummaries())
      {
        this.Add(deviceSummary);
      }
    }

    private static string GetSpeed(IDevice device)
    {
      var variant = device.Variants.ElementAtOrDefault(0);
      if (variant != null)
      {
        // Only the first variant is used; a SpeedMax of 20000000 gives "20".
        return (variant.SpeedMax / OneMegaHertz).ToString();
      }
      // A device with no variants reports "N/A", as GetVcc does.
      return NotAvailable;
    }

    private static string GetVcc(IDevice device)
    {
      var variant = device.Variants.ElementAtOrDefault(0);
      if (variant != null)
      {
        return string.Format("{0}/{1}", variant.VccMin, variant.VccMax);
      }
      return NotAvailable;
    }
  }
}
