/*
 * Event data pairing a value of type T with whether it connected or disconnected, both fixed at
 * construction.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors
{
    class KitConnectionStatusEventArgs<T>:EventArgs
    {
        public T T1 { get; private set; }

        public bool Connected { get; private set; }

        public KitConnectionStatusEventArgs(T t1,bool connected)
        {
            T1 = t1;
            Connected = connected;
        }
    }
}
