using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Microsoft.VisualStudio;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Config provider that reports a single platform, ARM or AVR, chosen from the project's
    /// device.
    /// </summary>
    public class AvrConfigProvider : ConfigProviderEx
    {
        public static string AvrPlatformName = "AVR";
        public static string ArmPlatformName = "ARM";
        private List<string> availablePlatformNames;

        protected IEnumerable<string> AvailablePlatformNames
        {
            get
            {
                // Computed once per instance; a later change to the avrdevice property is not
                // reflected. When no device service exists the list stays empty.
                if (availablePlatformNames == null)
                {
                    availablePlatformNames = new List<string>();
                    var deviceName = ProjectMgr.GetProjectProperty("avrdevice");
                    var deviceInfoService = ATServiceProvider.DeviceService;
                    if (deviceInfoService != null)
                    {
                        IDevice avrDevice = deviceInfoService.GetDeviceFromName(deviceName);
                        global::ObvaFen.Extensibility.Toolchain.Platforms avrPlatform = deviceInfoService.GetPlatform(avrDevice.Name);
                        // Any platform other than ARM is reported as AVR.
                        availablePlatformNames.Add((avrPlatform == global::ObvaFen.Extensibility.Toolchain.Platforms.ARM) ? ArmPlatformName : AvrPlatformName); 
                    }
                }
                return availablePlatformNames.AsEnumerable();
            }
        }

        public AvrConfigProvider(AvrProjectNode projectNode) : base(projectNode)
        {
        }

        /// <summary>
        /// This prop is specified to return platform names supported in AVR projectpage.
        /// This is validated against the avrdevice project property of avr project node
        /// and if it contains ARM platform targetdevice it adds ARM in the list otherwise AVR.
        /// </summary>
        public override int GetPlatformNames(uint celt, string[] names, uint[] actual)
        {
            // With no array, only the count is written so the caller can size its buffer.
            if (names == null)
            {
                actual[0] = (uint) AvailablePlatformNames.Count();
                return VSConstants.S_OK;
            }
            uint i = 0;
            // Fills by names.Length rather than celt, so the array must not be longer than the
            // list or ElementAt throws.
            for (int x = 0; x < names.Length; x++)
            {
                names[x] = AvailablePlatformNames.ElementAt(x);
                i++;
            }
            actual[0] = i;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This prop is specified to return platform names supported in Configuration manager page.
        /// This is validated against the avrdevice project property of avr project node
        /// and if it contains ARM platform targetdevice it adds ARM in the list otherwise AVR.
        /// </summary>
        public override int GetSupportedPlatformNames(uint celt, string[] names, uint[] actual)
        {
            return GetPlatformNames(celt, names, actual);
        }

        public IEnumerable<string> GetConfigurationNames()
        {
            uint expected = 0;
            string[] cfgNameArray = null;
            uint[] actual = new uint[1];
            // First call gets the count, the second fills an array of that size.
            ErrorHandler.ThrowOnFailure(GetCfgNames(expected, cfgNameArray, actual));
            cfgNameArray = new string[actual[0]];
            ErrorHandler.ThrowOnFailure(GetCfgNames(expected, cfgNameArray, actual));
            return cfgNameArray;
        }

        public virtual IEnumerable<AvrProjectConfig> GetProjectConfigurations()
        {
            foreach (var name in GetConfigurationNames())
                yield return (AvrProjectConfig) GetProjectConfiguration(name);
        }

        public virtual AvrProjectConfig GetConfig(string configurationName)
        {
            // Names match ignoring case, but the lookup uses the caller's spelling; null when no
            // name matches.
            return (AvrProjectConfig)
                this.GetConfigurationNames()
                    .Where(configName => string.Compare(configName, configurationName, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    .Select(configName => GetProjectConfiguration(configurationName))
                    .FirstOrDefault();
        }
    }
}
