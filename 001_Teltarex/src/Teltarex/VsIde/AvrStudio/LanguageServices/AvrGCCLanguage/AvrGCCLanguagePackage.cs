using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using LanguageServicesFactory;
using Teltarex.AvrGCCLanguage;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    // Registers the package with the shell: it owns the GCC language service, maps the C and C++
    // file extensions to it, and registers its snippets. The auto-load GUID makes the package load
    // without waiting for one of those files to open.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\9.0")]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
    [ProvideLoadKey("Standard", "1.0", "AVR Studio GCC Language Service", "Teltarex Corporation", 104)]
    [ProvideService(typeof(AvrGccLanguageService))]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".c")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".h")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".cpp")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".hpp")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".cc")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".cxx")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".c++")]
    [ProvideLanguageExtension(typeof(AvrGccLanguageService), ".cp")]
    [ProvideLanguageService(typeof(AvrGccLanguageService), "GCC", 0,
        CodeSense = true,
        EnableCommenting = true,
        MatchBraces = true,
        ShowCompletion = true,
        ShowMatchingBrace = true,
        AutoOutlining = true,
        ShowSmartIndent = true,
        EnableAdvancedMembersOption = true,
        EnableFormatSelection = true
    )]
    [ProvideLanguageCodeExpansion(typeof(AvrGccLanguageService), "GCC", 0, "GCCLanguage", @"%InstallRoot%\Snippets\GCCLanguage\SnippetsIndex.xml", SearchPaths = @"%InstallRoot%\Snippets\GCCLanguage\")]
    [RegisterSnippets(@"BC47FA77-B642-4aba-ABBF-8012C3FDD096", true, 0, "GCC",
                     "%InstallRoot%\\Snippets\\GCCLanguage\\SnippetsIndex.xml",
                     "%InstallRoot%\\Snippets\\GCCLanguage\\",
                     "%InstallRoot%\\Snippets\\GCCLanguage\\")]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [Guid("2713C90C-7981-454a-AA3E-40EC5867C6FD")]
    public sealed class AvrGCCLanguagePackage : Package
    {
        // Stays null until Initialize runs. The service instance is created and sited there, not
        // in the constructor.
        private AvrGccLanguageService _avrGccLanguageService = null;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public AvrGCCLanguagePackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", ToString()));

            // This runs before the package is sited, so the analysis factory is registered before
            // any language service instance exists.
            LanguageAnalysisAbstractFactory.Register(new AvrGccLanguageServicesFactory());
        }

        /// <summary>
        /// This method is called during Devenv startup to bind the package to Devenv.
        /// The package needs to be in the pkgdef file for this method to be called.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));
            base.Initialize();

            // Proffer the language service.
            _avrGccLanguageService = new AvrGccLanguageService();
            // The service has to be sited before it is added to the container, so that it can
            // reach shell services once it is proffered.
            _avrGccLanguageService.SetSite(this);
            ((IServiceContainer)this).AddService(typeof(AvrGccLanguageService), _avrGccLanguageService, true);

            // This runs on every Initialize, so line numbers are reapplied as the default each
            // time the package loads.
            LanguageRegistrySetting.SetLineNumberONasDefault();
        }
    }
}
