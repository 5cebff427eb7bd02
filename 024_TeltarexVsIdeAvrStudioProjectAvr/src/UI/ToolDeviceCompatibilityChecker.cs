using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using System;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI
{
  /// <summary>
  /// Checks if a debug tool is compatible with a device.
  /// </summary>
  public class ToolDeviceCompatibilityChecker
  {
    // Services
    private readonly IToolInfoService toolInfoService;
    private readonly IDeviceInfoService deviceService;

    private readonly string deviceName;

    /// <summary>
    /// Initializes a new instance of the ToolDeviceCompatibilityChecker class.
    /// </summary>
    /// <param name="toolInfoService">The tool info service.</param>
    /// <param name="deviceService">The device service.</param>
    /// <param name="deviceName">Name of the device. Eg. "AT97SC3204T" </param>
    public ToolDeviceCompatibilityChecker(IToolInfoService toolInfoService, IDeviceInfoService deviceService, string deviceName)
    {
      this.toolInfoService = toolInfoService;
      this.deviceService = deviceService;
      this.deviceName = deviceName;
    }

    /// <summary>
    /// Checks if tool is compatible with device.
    /// </summary>
    /// <param name="toolInfo">The tool to check against..</param>
    /// <returns>True if compatible, false otherwise.</returns>
    public bool IsToolCompatible(IToolInfo toolInfo)
    {
      // A null tool counts as incompatible, so this call never throws on null.
      return ((toolInfo != null) && (this.AreCompatible(toolInfo, this.deviceName)));
    }

    /// <summary>
    /// Checks if the tool is compatible with device.
    /// </summary>
    /// <param name="deviceName">The name of the device. Eg. "AT97SC3204T" </param>
    /// <param name="toolInfo">The tool to check against.</param>
    /// <returns>True if compatible, false otherwise.</returns>
    public bool AreCompatible(IToolInfo toolInfo, string deviceName)
    {
      // A tool without debugging support is rejected before the device lookup, so in that case an
      // unknown name does not throw.
      if (!toolInfo.DebuggingSupport)
      {
        // Tool does not support debug
        return false;
      }

      IDevice device = this.deviceService.GetDeviceFromName(deviceName);
      if (device == null)
      {
        // An unknown device name throws instead of returning false, so callers must pass names the
        // device service knows.
        throw new InvalidOperationException(string.Format("Unknown device name: {0}", deviceName));
      }

      string deviceVariant = device.Name;

      return this.toolInfoService.IsDeviceCompatibleWithTool(toolInfo.Type, deviceVariant);
    }
  }
}
