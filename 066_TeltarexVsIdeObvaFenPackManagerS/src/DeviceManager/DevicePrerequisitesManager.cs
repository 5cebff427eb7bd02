/*
 * Checks whether the running studio meets the minimum studio version that a device lists among its
 * prerequisites. The constructor fetches the device summary once and copies its prerequisites into
 * a list, so both properties read that snapshot. IsStudioVersionHonoured gives the pass or fail
 * answer, and PrerequisiteErrorMessage builds the text to show when it fails.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.DeviceManager
{
    internal class DevicePrerequisitesManager : IDevicePrerequisiteManager
    {
        private const string OBVAFEN_COMPONENT = "Teltarex Studio";

        private readonly IDeviceSummary _deviceSummary;
        private readonly List<IDevicePrerequisite> _prereqlist;
        private readonly string _deviceName;

        public DevicePrerequisitesManager(string deviceName)
        {
            _deviceName = deviceName;
            _deviceSummary = ATServiceProvider.DeviceService.GetDeviceSummary(deviceName);
            // ToList materialises the prerequisites, so the deferred query behind
            // DevicePrerequisites runs once here rather than on each lookup.
            _prereqlist = _deviceSummary.DevicePrerequisites.ToList();
        }

        /// <summary>
        /// Returns true when no prerequisite names the studio or its version is empty; otherwise it
        /// compares versions, so a required "7.0" against a running 7.0.1 gives true. A version
        /// string that System.Version cannot parse throws.
        /// </summary>
        public bool IsStudioVersionHonoured
        {
            get
            {
                IDevicePrerequisite studioComponent =
                    _prereqlist?.Find(
                        p => string.Compare(p.Component, OBVAFEN_COMPONENT, System.StringComparison.OrdinalIgnoreCase) == 0);
                if (studioComponent != null && !string.IsNullOrEmpty(studioComponent.Version))
                {
                    System.Version currVersion = Branding.Version;
                    System.Version appVersion = new System.Version(studioComponent.Version);
                    return (currVersion >= appVersion);
                }
                return true;
            }
        }

        /// <summary>
        /// Matches the component name case-sensitively and returns the text whenever the
        /// prerequisite exists, even if its version is met, so callers check
        /// IsStudioVersionHonoured first; it returns an empty string when the prerequisite is
        /// absent.
        /// </summary>
        public string PrerequisiteErrorMessage
        {
            get
            {
                IDevicePrerequisite studioComponent = _prereqlist?.FirstOrDefault(
                    p => string.Compare(p.Component, OBVAFEN_COMPONENT, System.StringComparison.Ordinal) ==
                         0);
                return studioComponent != null
                    ? $"{_deviceName} requires at least Teltarex Studio version {studioComponent.Version}. Please update Teltarex Studio from https://www.studio-updates.example"
                    : string.Empty;
            }
        }
    }
}
