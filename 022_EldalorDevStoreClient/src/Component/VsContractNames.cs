namespace Eldalor.DevStore.Client.Component
{
    /// <summary>
    /// Provides Clide constract names so clients dont' have a direct
    /// dependency on Clide assemblies.
    /// </summary>
    public static class VsContractNames
    {
        /// <summary>The DTE service contract name.</summary>
        public const string DTE = "Clide.VisualStudio.DTE";
        /// <summary>The IComponentModel service contract name.</summary>
        public const string IComponentModel = "Clide.VisualStudio.IComponentModel";
        /// <summary>The IVsExtensionManager service contract name.</summary>
        public const string IVsExtensionManager = "Clide.VisualStudio.IVsExtensionManager";
        /// <summary>The IVsExtensionRepository service contract name.</summary>
        public const string IVsExtensionRepository = "Clide.VisualStudio.IVsExtensionRepository";
        /// <summary>The IVsShell service contract name.</summary>
        public const string IVsShell = "Clide.VisualStudio.IVsShell";
        /// <summary>The IVsUIShell service contract name.</summary>
        public const string IVsUIShell = "Clide.VisualStudio.IVsUIShell";
    }
}
