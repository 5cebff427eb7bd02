/*
 * Exception type that all three proxies use to wrap wrapper failures, always with a message and an
 * inner exception.
 */
namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProxyPackManager
{
    using System;

    class PackException : Exception
    {
        public PackException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
