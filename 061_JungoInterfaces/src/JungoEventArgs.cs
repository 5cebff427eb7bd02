/*
 * Event payload that hands the affected device to attach and detach handlers.
 */
using System;

namespace JungoInterfaces
{
    public class JungoEventArgs : EventArgs
    {
        public IJungoDevice Device { get; set; }
    }
}
