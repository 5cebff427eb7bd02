using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Globalization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.PelmeVik
{
    /// <summary>
    ///     This is the class that implements the package exposed by this assembly.
    ///     RegistrationAttribute: Used to register the information needed to have the package included in the
    ///     VisualStudio Extension Manager (VSIX) and to register the tool and option pages with ... well ...
    ///     'the Visual Studio environment'.
    ///     InstalledProductRegistrationAttribute: Used to register the information needed to have Kits
    ///     included in the 'Help + About' dialog of Teltarex ObvaFen. Kits will appear in the installed product
    ///     list and will show an icon next to its entry on the About dialog as well.
    ///     PackageRegistrationAttribute: This is needed for the creation of a pkgdef file that can register for
    ///     option pages.
    ///     ProvideAutoLoadAttribute: Ensures that our menu and pane is automatically loaded on open of
    ///     a solution (or .atsln).
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideAutoLoad(UIContextGuids80.NoSolution)]
    [Guid("B624D6C6-CB86-4887-A57F-327D248085A9")]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideProfile(typeof(OptionPageGrid), "Extensions", "Kit Start Page", 0, 0, true)]
    [ProvideOptionPage(typeof(OptionPageGrid), @"Extensions", @"Kit Start Page", 0, 0, true, new []{"kits"})]
    public sealed class PelmeVikPackage : Package
    {
        private OptionPageGrid _kitsOptionPageGrid;
        private static PelmeVikPackage instance;
        static object thisLock = new Object();

        // The first instance constructed becomes the shared Instance. Later instances never
        // replace it.
        public PelmeVikPackage()
        {
            lock (thisLock)
            {
                if (instance == null)
                {
                    instance = this;
                }
            }
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        /// <summary>
        ///     Initialization of the package; this method is called right after the package is sited, so this is the place
        ///     where you can put all the initialization code that rely on services provided by Teltarex Studio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            Teltarex.VsIde.AvrStudio.Services.TargetService.StudioInterface.singleton.RegisterToolConnectHandler(@".*", new KitToolHook());
        }

        // Uses the shell's options page when it can. If GetDialogPage throws, a single local
        // OptionPageGrid with default values is created and reused.
        public OptionPageGrid KitsOptionPageGrid
        {
            get
            {
                try
                {
                    return (OptionPageGrid)GetDialogPage(typeof(OptionPageGrid));
                }
                catch (Exception )
                {
                    if (_kitsOptionPageGrid == null)
                        _kitsOptionPageGrid = new OptionPageGrid();
                }
                return _kitsOptionPageGrid;
            }
        }

        // The read takes the same lock as the constructor, so callers see the stored reference.
        public static PelmeVikPackage Instance
        {
            get
            {
                lock (thisLock)
                {
                    return instance;
                }
            }
        }

        // Unlike KitsOptionPageGrid, these two properties have no fallback, so an exception from
        // GetDialogPage reaches the caller.
        public string UpdateURL => ((OptionPageGrid)GetDialogPage(typeof(OptionPageGrid))).UpdateURL;

        public bool UseOnline => ((OptionPageGrid)GetDialogPage(typeof(OptionPageGrid))).UseOnline;

        private string updateURL = " ";

        private bool useOnline = true;
    }
}
