using System;
using System.Collections.Generic;
using System.Threading;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    /// <summary>
    /// Runs a request once its key has had no new request for the delay: each Add for a key
    /// replaces the waiting action of that key and starts its delay again.
    /// </summary>
    public class DelayedRequestExecutor<T>
    {
        private readonly int delayMilliseconds;
        private readonly Dictionary<T, Timer> pending = new Dictionary<T, Timer>();
        private readonly object syncLock = new object();

        public DelayedRequestExecutor(int delayMilliseconds)
        {
            this.delayMilliseconds = delayMilliseconds;
        }

        public void Add(T key, Action action)
        {
            lock (syncLock)
            {
                Timer timer;
                if (pending.TryGetValue(key, out timer))
                {
                    timer.Dispose();
                }
                pending[key] = timer = new Timer(_ => Run(key, action), null, Timeout.Infinite, Timeout.Infinite);
                timer.Change(delayMilliseconds, Timeout.Infinite);
            }
        }

        private void Run(T key, Action action)
        {
            lock (syncLock)
            {
                pending[key].Dispose();
                pending.Remove(key);
            }
            action();
        }
    }
}
