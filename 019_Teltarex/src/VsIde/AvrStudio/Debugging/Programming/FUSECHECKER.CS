namespace Teltarex.VsIde.AvrStudio.Debugging.Programming {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public static class FuseChecker {
        public static bool CheckFuses(IEnumerable<GuiRegisterValueField> changedFuses, ref bool showWarnings) {
            // First we create a list of the fuses that are changed, using ToList to make sure we only run this linq query once
            List<FuseInfo> alteredFuses = GetFuseIntersection(changedFuses).ToList();

            // If no dangerous fuses are changed, then we return true, and the programming will happen
            if (!alteredFuses.Any()) {
                return true;
            }

            // If one or more dangerous fuses are changed, we show the dialog
            var wnd = new Teltarex.Programming.FuseWarningDialog(alteredFuses, showWarnings);
            wnd.ShowModal();

            // Then we update the GUI setting for showing warnings, and return the user selection, which determines if we should program the device or not
            showWarnings = !wnd.DontShowWarnings;
            return wnd.Continue;
        }

        private static IEnumerable<FuseInfo> GetFuseIntersection(IEnumerable<GuiRegisterValueField> changedFuses) {
            return
                (from changed in changedFuses
                 from scary in ScrayFuses
                 select new { changed, scary })
                    .Where(a => a.changed.ValueName.Equals(a.scary.Name, StringComparison.InvariantCultureIgnoreCase)).Select(a => a.scary);
        }

        public class FuseInfo {
            public string Name { get; set; }
            public string Reason { get; set; }
        }

        public static readonly List<FuseInfo> ScrayFuses = new List<FuseInfo> {
            new FuseInfo { Name = "RSTDISBL", Reason = "Setting the reset disable fuse will cause JTAG and ISP programming to stop working. Can only be unset with high-voltage programming." },
            new FuseInfo { Name = "SPIEN", Reason = "Disabling SPIEN will cause ISP to no longer function." },
            new FuseInfo { Name = "JTAGEN", Reason = "Disabling JTAGEN will cause JTAG to no longer function." },
            new FuseInfo { Name = "DWEN", Reason = "Setting DWEN will cause the device to enter debugWire mode. This should be handled by Norvador Studio by starting a debug session using debugWire. Setting this fuse will cause further programming to stop working." },
            new FuseInfo { Name = "SUT_CKSEL", Reason = "Changing the clock selection may cause the device to stop working. This will happen if you have chosen a clock source that is not available, or a clock source that does not fulfill the parameters chosen." },
            new FuseInfo { Name = "RSTPINCFG", Reason = "Changing the RSTPINCFG can disable the UPDI pin. Only debuggers with high voltage activation functionality can restore UPDI functionality if UPDI is disabled." },
            new FuseInfo { Name = "LVL", Reason = "Setting the Brownout level greater than the operating voltage will cause UPDI to no longer function. Recommend to set the level at least 10% below the operating voltage." }
        };
    }
}
