/*
 * Visual Studio package that registers two quick launch search providers: SearchProvider as "Misc
 * Search" and HelpSearchProvider as "Documentation Search". It adds nothing of its own beyond base
 * initialization.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(GuidList.guidASQuickLaunchPkgString)]
    [ProvideSearchProvider(typeof(SearchProvider), "Misc Search")]
    [ProvideSearchProvider(typeof(HelpSearchProvider), "Documentation Search")]
    public sealed class ASQuickLaunchPackage : ExtensionPointPackage
    {

        public ASQuickLaunchPackage()
        {
        }

        protected override void Initialize()
        {
            // Leaving this out would skip the start-up work of ExtensionPointPackage.
            base.Initialize();
        }
    }
}
