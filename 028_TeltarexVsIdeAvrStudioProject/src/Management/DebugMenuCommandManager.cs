using System;
using ObvaFen.Utilities.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// We can't have a batch target for on the fly switching between dll and project default in debugger mode, since debugger determines which
    /// image it is going to debug based on project settings.
    /// The best way to do it, with minimal changes, is to just restrict these commands.
    /// </summary>
    public static class DebugMenuCommandManager
    {
        /// <summary>
        /// Always enabled only in design mode with no build running; while debugging or building
        /// the command stays visible but disabled. The result flags are OR-ed, never cleared.
        /// </summary>
        public static int DisableMenuCommandsDuringDebugging(ref QueryStatusResult result, bool buildProgress)
        {
            try
            {
                //Are we in debugging?
                DTE dte = ShellServices.DTE();
                // With no DTE the result is left unchanged.
                if (dte != null)
                {
                    if (dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode && !(buildProgress))
                    {
                        // Buildcommand and Non debug mode
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                    }
                    else
                    {
                        // Clean and debugging
                        result |= QueryStatusResult.SUPPORTED;
                    }
                }
            }
            catch (Exception )
            {
                //Once upon a time this fails. When, I do not know, but lets allow the build if this fails...
                result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Determines if current studio instance is in debugging mode
        /// </summary>
        /// <returns>true if debugging is in progress.</returns>
        public static bool IsDebuggingMode()
        {
            bool isDebugging = false;

            try
            {
                //Are we in debugging?
                DTE dte = global::ObvaFen.Utilities.Shell.ShellServices.DTE();
                if (dte != null)
                {
                    // Any mode other than design mode, including break mode, counts as debugging;
                    // a failure reads as not debugging.
                    isDebugging = !(dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode);
                }
            }
            catch (Exception)
            {
                isDebugging = false;
            }

            return isDebugging;
        }

    }
}
