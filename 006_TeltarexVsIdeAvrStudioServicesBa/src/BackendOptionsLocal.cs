using System.IO;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    /// <summary>
    /// Used to configure local running back end
    /// </summary>
    public class BackendOptionsLocal : BackendOptions
    {
        /// <summary>
        /// Configure path and port for a local back end
        /// </summary>
        /// <param name="path">Path to local back end</param>
        /// <param name="port">port to use for local back end, value of '0' auto detects available port. A user calls BackendService.CreateBackend to start an instance of a local back end.</param>
        public BackendOptionsLocal(string path, ushort port = 0) : base(true, "127.0.0.1", port, path)
        {
        }
    }
}
