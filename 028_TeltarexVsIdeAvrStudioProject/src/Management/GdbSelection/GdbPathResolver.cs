/*
 * Turns project settings into a GDB environment tuple of path, custom-path flag, extra path and
 * extra environment. The project-node overload reads the GDB options through
 * GdbProjectSettingsManager, along with the ToolchainFlavour, ToolchainName, GdbXEnv and GdbXPath
 * properties. It takes the platform from the device and passes everything to the string overload.
 * That overload fills in a default toolchain, picks an IGdbPathGetter and lets GdbSelecter choose
 * among the project, global and toolchain sources. Any exception is reported to the status service
 * and results in an all-empty tuple.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection
{
    using System;

    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Device;

    public static class GdbPathResolver
    {
        /// <summary>
        /// When set, this shared static getter is used for every call instead of building a
        /// GdbPathGetter, so the toolchain, flavour, platform and project arguments never reach it.
        /// </summary>
        public static IGdbPathGetter GdbPathGetter;
        public static Tuple<string, string, string, string> GetGdbEnvironment(string toolchainName, string toolchainFlavour, Platforms platform, Tuple<string, string, string, string> projSettings)
        {
            Tuple<string, string, string, string> gdbResolveResult = new Tuple<string, string, string, string>("", "", "", "");

            // A missing toolchain name is derived from the platform: AVR8 with no flavour becomes
            // "com.Teltarex.AVRGCC8.C" and "Native". A given flavour is kept, and the flavour is
            // never defaulted when a toolchain name was supplied.
            if (string.IsNullOrEmpty(toolchainName))
            {
                toolchainName = GetToolchainNameBasedonPlatform(platform);
                if (string.IsNullOrEmpty(toolchainFlavour))
                {
                    toolchainFlavour = "Native";
                }
            }

            try
            {
                // Item2 must be exactly "True", the text bool.ToString gives, for the project
                // tuple to win over the global and toolchain sources.
                GdbSelecter gdbSelecter = new GdbSelecter(ResolveGdbPathGetter(toolchainName, toolchainFlavour, platform, projSettings), projSettings.Item2 == "True");
                gdbResolveResult = gdbSelecter.GetGdbPath();
            }
            catch (Exception exception)
            {
                IStatus msg = new Status(1000, StatusSeverity.Error, "GdbPath Resolving failed", exception);
                ATServiceProvider.StatusService.ReportStatus(msg);
            }

            return gdbResolveResult;
        }

        public static bool IsGdbUsed(AvrProjectNode projectNode)
        {
            GdbProjectSettingsManager gdbProjectSettings = new GdbProjectSettingsManager(projectNode);
            return gdbProjectSettings.UseGdb;
        }

        public static string GetGdbStartupCommand(AvrProjectNode projectNode)
        {
            GdbProjectSettingsManager gdbProjectSettings = new GdbProjectSettingsManager(projectNode);
            return gdbProjectSettings.GdbStartupCommand;
        }

        public static Tuple<string, string, string, string> GetGdbEnvironment(AvrProjectNode projectNode)
        {
            GdbProjectSettingsManager gdbProjectSettings = new GdbProjectSettingsManager(projectNode);
            string gdbPath = string.Empty;

            bool useGdbCustomPath = gdbProjectSettings.UseGdbCustomPath;
            // The stored custom path is forwarded only when the custom-path option is on;
            // otherwise Item1 stays empty.
            if (useGdbCustomPath)
            {
                gdbPath = gdbProjectSettings.GdbCustomPath;
            }

            string flavour = projectNode.GetProjectProperty("ToolchainFlavour");
            string toolchainName = projectNode.GetProjectProperty("ToolchainName");
            string xtraEnv = projectNode.GetProjectProperty("GdbXEnv");
            string xtraPath = projectNode.GetProjectProperty("GdbXPath");
            Platforms platform = GetPlatform(projectNode);

            return GetGdbEnvironment(toolchainName, flavour, platform, new Tuple<string, string, string, string>(gdbPath, useGdbCustomPath.ToString(), xtraPath, xtraEnv));
        }

        public static string GetGdbPath(AvrProjectNode projectNode)
        {
            // Returns an empty string when resolution failed or found nothing.
            return GetGdbEnvironment(projectNode).Item1;
        }

        private static IGdbPathGetter ResolveGdbPathGetter(string toolchainName, string toolchainFlavour, Platforms platform, Tuple<string, string,string,string> projectGdbPath)
        {
            if (GdbPathGetter != null)
            {
                return GdbPathGetter;
            }

            return new GdbPathGetter(toolchainName, toolchainFlavour, platform, projectGdbPath);
        }


        private static Platforms GetPlatform(AvrProjectNode projectNode)
        {
            Platforms result = Platforms.NONE;
            IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
            // Without a device service the platform stays NONE, for which
            // GetToolchainNameBasedonPlatform gives null.
            if (deviceInfoService != null)
            {
                string device = projectNode.PlatformSettings.DeviceName;
                IDevice deviceObj = deviceInfoService.GetDeviceFromName(device);
                result = deviceInfoService.GetPlatform(deviceObj.Name);
            }

            return result;
        }

        internal static string GetToolchainNameBasedonPlatform(Platforms platform)
        {
            switch (platform)
            {
                case Platforms.AVR8:
                    return "com.Teltarex.AVRGCC8.C";
                case Platforms.AVR32:
                    return "com.Teltarex.AVRGCC32.C";
                case Platforms.ARM:
                    return "com.Teltarex.ARMGCC.C";
                default:
                    return null;
            }
        }
    }
}
