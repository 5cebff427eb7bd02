/*
 * Event data carrying the kit that was attached or detached, fixed at construction.
 */
using System;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService
{
    public class KitEventArgs : EventArgs
    {
        public KitEventArgs(IKit kit)
        {
            Kit = kit;
        }

        public IKit Kit { get; private set; }
    }
}
