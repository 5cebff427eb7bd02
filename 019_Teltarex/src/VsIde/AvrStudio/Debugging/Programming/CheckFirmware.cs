/*
 * Decides whether an STK500 tool's firmware needs an upgrade. It reads the major and minor version
 * properties from the programming logic and accepts a major of 0, a major above 2, or version 2.10
 * and later.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public static class CheckFirmware
    {

        public static ToolUpgradeStatus CheckStk500(ProgrammingLogic logic)
        {
            int majorVersion = logic.GetPropertyInt("MajorFirmwareVersion");
            int minorVersion = logic.GetPropertyInt("MinorFirmwareVersion");
            if (majorVersion == 0)
            {
                // Firmware version of zero always passes
                return ToolUpgradeStatus.UpToDate;
            }
            else if (majorVersion > 2)
            {
                // for all major above 2
                return ToolUpgradeStatus.UpToDate;
            }
            else
            {
                // we need to compare minor version
                if (majorVersion == 2 && minorVersion >= 10)
                {
                    return ToolUpgradeStatus.UpToDate;
                }
            }

            // Reached for major 1, for major 2 with a minor below 10 (2.9 fails, 2.10 passes), and
            // for negative majors.
            return ToolUpgradeStatus.UpgradeNeeded;
        }
    }
}
