/*
 * Builds the navigation objects: a CodeOpener wired to a source navigator and a disassembly
 * navigator, and a CodeLocator over the given target service.
 */
namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    using EnvDTE;
    using Microsoft.VisualStudio.Shell.Interop;
    using Teltarex.VsIde.AvrStudio.Services.TargetService;
    using global::ObvaFen.Services;

    public static class CodeNavigationFactory
    {
        public static ICodeOpener CreateCodeOpener()
        {
            // The DTE comes from the service provider; if it is null, the DisassemblyNavigater
            // constructor throws.
            return new CodeOpener(new SourceNavigater(), new DisassemblyNavigater(ATServiceProvider.GetService<SDTE, DTE>()));
        }

        public static ICodeLocator CreateCodeLocator(ITargetService targetService)
        {
            return new CodeLocator(targetService);
        }
    }
}
