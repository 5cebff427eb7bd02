/*
 * Holds one process-wide IDgiLibrary, starting as a DgiLibrary, which callers fetch through
 * GetDgiLibraryInstance.
 */
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// Simple Factory pattern for DgiLibrary
    /// </summary>
    internal static class DgiLibaryFactory
    {
        // Dgi library
        private static IDgiLibrary _dgiLibrary = new DgiLibrary();

        public static IDgiLibrary GetDgiLibraryInstance()
        {
            return _dgiLibrary;
        }

        /// <summary>
        /// Replaces the shared instance for every later caller, for example with a substitute
        /// implementation.
        /// </summary>
        public static void SetDgiLibrary(IDgiLibrary dgiLibrary)
        {
            _dgiLibrary = dgiLibrary;
        }
    }
}
