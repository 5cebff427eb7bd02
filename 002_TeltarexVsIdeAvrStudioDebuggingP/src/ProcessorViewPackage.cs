using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// Package of the processor view tool window.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(ProcessorWindow))]
    [Guid(GuidList.guidProcessorViewPkgString)]
    public sealed class ProcessorViewPackage : Package
    {
    }
}
