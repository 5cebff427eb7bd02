/*
 * Reads the running Visual Studio shell's product kind and sub-product kind and turns them into a
 * list of SKU names with versions. It also offers a helper that returns the hierarchy of the
 * current selection. GetSKUs picks a branch by product kind and adds fixed names. For some kinds
 * it calls GetSubSKUs, which walks the sub-product flags and maps each one through
 * MapSubSkuToString. The version comes from the configuration settings store in the isolated-shell
 * case, and from the extension manager assembly's version otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Shell.Settings;
using Microsoft.VisualStudio;

namespace Eldalor.DevStore.Shell
{
    /// <summary>
    /// Data for one SKU entry: the name in Value, its version string, and whether it came from the
    /// isolated-shell branch of GetSKUs.
    /// </summary>
    public class SKU
    {
        public virtual string Version { get; set; }
        public virtual string Value { get; set; }

        public virtual bool IsIsollatedShell { get; set; }
    }

    public static class ShellExtensions
    {
        public static IVsHierarchy GetSelectedHierarchy(this IVsShell shell, IServiceProvider serviceProvider)
        {
            uint itemid;
            IVsMultiItemSelect mis;
            IntPtr hierPtr;
            IntPtr sc;
            IVsHierarchy hier = null;

            IVsMonitorSelection selMon = (IVsMonitorSelection)serviceProvider.GetService(typeof(IVsMonitorSelection));
            int res = selMon.GetCurrentSelection(out hierPtr, out itemid, out mis, out sc);
            if (res == VSConstants.S_OK)
            {
                if (hierPtr != IntPtr.Zero)
                {
                    // GetCurrentSelection hands back a referenced IUnknown pointer. Once the
                    // runtime wrapper is obtained, Release balances that reference. The result is
                    // null if the call fails, no hierarchy is selected, or the object is not an
                    // IVsHierarchy.
                    hier = Marshal.GetObjectForIUnknown(hierPtr) as IVsHierarchy;
                    Marshal.Release(hierPtr);
                }
            }
            return hier;
        }
        public static IEnumerable<SKU> GetSKUs(this IVsShell shell, IServiceProvider serviceProvider)
        {
            var SKUs = new List<SKU>();
            object pvar;
            // ThrowOnFailure turns a failed HRESULT into an exception, so GetSKUs throws rather
            // than returning a partial list.
            ErrorHandler.ThrowOnFailure(shell.GetProperty(-9046, out pvar));
            object pvar2;
            ErrorHandler.ThrowOnFailure(shell.GetProperty(-9047, out pvar2));
            var productKind = (int)pvar;
            var subProductKind = (int)pvar2;
            var ssm = new ShellSettingsManager(serviceProvider);
            var roUserStore = ssm.GetReadOnlySettingsStore(SettingsScope.Configuration);
            var hasVSLS = roUserStore.CollectionExists(@"Setup\VSLS");
            // Only this exact pair, Express with the IDE sub-kind, is treated as an isolated
            // shell; Express with any other sub-kind falls through to the Express branch below.
            if (productKind == (int)VSASKUEdition.Express
                    && subProductKind == (int)VSASubSKUEdition.IDE)
            {
                var appName = roUserStore.GetString("", "AppName");
                var productVersion = roUserStore.GetString("", "Productversion");
                SKUs.Add(new SKU() { Version = productVersion, Value = appName, IsIsollatedShell = true });
            }
            else
            {
                // ToString(2) keeps only the major and minor parts, so 15.0.26228.4 becomes
                // "15.0".
                var assemblyVersion = Assembly.GetAssembly(typeof(ExtensionManagerService)).GetName().Version.ToString(2);

                if (productKind == (int)VSASKUEdition.Professional)
                {
                    SKUs.Add(new SKU() { Version = assemblyVersion, Value = "IntegratedShell", IsIsollatedShell = false });
                    SKUs.Add(new SKU() { Version = assemblyVersion, Value = "Pro", IsIsollatedShell = false });
                    if (hasVSLS)
                    {
                        SKUs.Add(new SKU() { Version = assemblyVersion, Value = "VSLS", IsIsollatedShell = false });
                    }
                }
                else
                {
                    // Enterprise lists its sub SKUs first, then the same entries as Professional.
                    // A product kind matching none of these branches yields an empty list.
                    if (productKind == (int)VSASKUEdition.Enterprise)
                    {
                        var skus = GetSubSKUs(assemblyVersion, subProductKind);
                        SKUs.AddRange(skus);

                        SKUs.Add(new SKU() { Version = assemblyVersion, Value = "IntegratedShell", IsIsollatedShell = false });
                        SKUs.Add(new SKU() { Version = assemblyVersion, Value = "Pro", IsIsollatedShell = false });

                        if (hasVSLS)
                        {
                            SKUs.Add(new SKU() { Version = assemblyVersion, Value = "VSLS", IsIsollatedShell = false });
                        }
                    }
                    else if (productKind == (int)VSASKUEdition.Express)
                    {
                        var skus = GetSubSKUs(assemblyVersion, subProductKind);
                        SKUs.AddRange(skus);
                        SKUs.Add(new SKU() { Version = assemblyVersion, Value = "Express_All", IsIsollatedShell = false });
                    }
                    else if (productKind == (int)VSASKUEdition.Standard)
                    {
                        SKUs.Add(new SKU() { Version = assemblyVersion, Value = "IntegratedShell", IsIsollatedShell = false });
                        if (hasVSLS)
                        {
                            SKUs.Add(new SKU() { Version = assemblyVersion, Value = "VSLS", IsIsollatedShell = false });
                        }
                    }
                }
            }
            return SKUs;
        }

        private static IEnumerable<SKU> GetSubSKUs(string assemblyVersion, int subSkuEdition)
        {
            var SKUs = new List<SKU>();
            // With no flags set there is nothing to map, so the empty list comes back at once.
            if (subSkuEdition == (int)VSASubSKUEdition.None)
            {
                return SKUs;
            }

            // Enum.GetValues returns the members sorted by value, so sub SKUs are added in
            // ascending flag order.
            foreach (int val in Enum.GetValues(typeof(VSASubSKUEdition)))
            {
                if (val != (int)VSASubSKUEdition.None)
                {
                    // A member counts only when all of its bits are set. For 392 (Team_Suite = 256
                    // + 128 + 8), Architect (8) is skipped as unmapped, Developer (128) adds
                    // "Premium", Test (256) adds nothing, and Team_Suite adds "Ultimate".
                    if ((subSkuEdition & (int)val) == (int)val)
                    {
                        var subSkusString = MapSubSkuToString(val);
                        if (!string.IsNullOrEmpty(subSkusString))
                        {
                            SKUs.Add(new SKU() { Version = assemblyVersion, Value = subSkusString, IsIsollatedShell = false });
                        }
                    }
                }
            }
            return SKUs;
        }

        private static string MapSubSkuToString(int subSkuEdition)
        {
            // Members with no case here, such as JSharp, Test or VSLS, map to the empty string,
            // which GetSubSKUs drops.
            switch (subSkuEdition)
            {
                case (int)VSASubSKUEdition.VC:
                    return "VCExpress";
                case (int)VSASubSKUEdition.VB:
                    return "VBExpress";
                case (int)VSASubSKUEdition.CSharp:
                    return "VCSExpress";
                case (int)VSASubSKUEdition.IDE:
                    return "IntegratedShell";
                case (int)VSASubSKUEdition.Web:
                    return "VWDExpress";
                case (int)VSASubSKUEdition.Developer:
                    return "Premium";
                case (int)VSASubSKUEdition.Team_Suite:
                    return "Ultimate";
                case (int)VSASubSKUEdition.Phone:
                    return "VPDExpress";
                default: return string.Empty;
            }
        }

        private enum VSASKUEdition
        {
            AcademicProfessional = 2100,
            AcademicStudent = 2100,
            BizApps = 1600,
            Book = 2400,
            DownloadTrial = 2500,
            Enterprise = 3000,
            Express = 500,
            None = 0,
            Professional = 2000,
            Standard = 1000,
            VSTO = 1500
        }

        /// <summary>
        /// Bit flags combined in the sub-product kind value; Team_Suite is itself a combination of
        /// Architect, Developer and Test rather than a single bit.
        /// </summary>
        private enum VSASubSKUEdition
        {
            None = 0,
            VC = 1,
            VB = 2,
            CSharp = 4,
            IDE = 16,
            JSharp = 32,
            Web = 64,
            Developer = 128,
            Team_Suite = 392,
            Test = 256,
            TFC = 512,
            Architect = 8,
            Data = 1024,
            VSLS = 2048,
            Phone = 4096
        }
    }
}
