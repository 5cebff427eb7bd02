/*
 * Exception types for DGI kit failures. MbedModeChangedException derives from DgiException, so
 * callers can catch it apart from other DGI failures or handle both through the base type.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    public class DgiException : Exception
    {
        public DgiException()
        {
        }

        public DgiException(String message) : base(message)
        {
        }

        public DgiException(String message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// DgiKit.Init throws this after it switches an mbed kit's mode, so that attempt stops before
    /// any interfaces are probed.
    /// </summary>
    public class MbedModeChangedException : DgiException
    {
        public MbedModeChangedException(String message) : base(message)
        {
        }
    }
}
