using System;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    /// <summary>
    /// Used to configure a non-local back end to connect to.
    /// </summary>
    public class BackendOptionsRemote : BackendOptions
    {
        /// <summary>
        /// Configure a remote back end
        /// </summary>
        /// <param name="host">Host of remote back end</param>
        /// <param name="port">Port of remote back end</param>
        public BackendOptionsRemote(string host, ushort port) : base(false, host, port, String.Empty)
        {
        }
    }
}
