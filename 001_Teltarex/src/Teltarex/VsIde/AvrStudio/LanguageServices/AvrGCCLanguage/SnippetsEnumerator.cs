/*
 * Lists, lazily, the code snippets that the expansion manager holds for a language GUID. Each
 * enumeration fetches the expansion manager and enumerates that language's expansions, yielding
 * nothing if either call fails. Items are fetched one at a time into a single unmanaged buffer and
 * copied out as VsExpansion structs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// The code snippets that the expansion manager holds for a language.
    /// </summary>
    internal class SnippetsEnumerator : IEnumerable<VsExpansion>
    {
        private readonly IVsTextManager2 manager;
        private readonly Guid language;

        public SnippetsEnumerator(IVsTextManager2 manager, Guid language)
        {
            this.manager = manager;
            this.language = language;
        }

        public IEnumerator<VsExpansion> GetEnumerator()
        {
            IVsExpansionManager expansionManager;
            IVsExpansionEnumeration enumeration;
            if (manager.GetExpansionManager(out expansionManager) != VSConstants.S_OK || expansionManager == null
                || expansionManager.EnumerateExpansions(language, 0, null, 0, 0, 0, out enumeration) != VSConstants.S_OK)
            {
                yield break;
            }

            // One block the size of VsExpansion is reused for every Next call; the finally frees
            // it when enumeration ends or when a caller disposes the enumerator early.
            IntPtr[] item = { Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(VsExpansion))) };
            try
            {
                uint fetched;
                // Stops on any result other than S_OK, or when no item came back.
                while (enumeration.Next(1, item, out fetched) == VSConstants.S_OK && fetched == 1)
                {
                    // The struct is copied to managed memory before the next Next call overwrites
                    // the buffer.
                    yield return (VsExpansion)Marshal.PtrToStructure(item[0], typeof(VsExpansion));
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(item[0]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
