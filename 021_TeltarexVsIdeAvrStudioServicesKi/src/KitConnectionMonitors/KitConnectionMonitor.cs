/*
 * Abstract base for connection monitors: subclasses implement listening, naming and listing
 * attached kits, and call OnKitConnectionModified to raise KitConnectionModified with the kit info
 * and its connected flag.
 */
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors
{
    abstract class KitConnectionMonitor : IKitConnectionMonitor
    {
        public event EventHandler<KitConnectionStatusEventArgs<IKitInfo>> KitConnectionModified;
        protected KitConnectionMonitor()
        {
        }

        public abstract void StartListening();

        public abstract void StopListening();

        public abstract IEnumerable<IKitInfo> GetAttachedKitInfos();

        protected void OnKitConnectionModified(IKitInfo kitInfo, bool connected)
        {
            KitConnectionModified(this, new KitConnectionStatusEventArgs<IKitInfo>(kitInfo, connected));
        }
        public abstract string Name { get; }

        /// <summary>
        /// Explicit disposal calls Dispose(true) and suppresses the finalizer, while the finalizer
        /// calls Dispose(false); subclasses override Dispose(bool) to release their resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {            
        }

        ~KitConnectionMonitor()
        {
            Dispose(false);
        }
    }
}
