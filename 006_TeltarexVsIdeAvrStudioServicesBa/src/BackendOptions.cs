/*
 * Holds how a backend is reached: the local flag, host, port and executable path are fixed at
 * construction, while Arguments and WorkingDirectory can be set afterwards. When a local process
 * is launched, its command line and working directory are taken from these.
 */
namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    /// <summary>
    /// Describes how a back end is started or connected to.
    /// </summary>
    public class BackendOptions : IBackendOptions
    {
        private readonly bool isLocalBackend;
        private readonly string host;
        private readonly ushort port;
        private readonly string path;

        public BackendOptions(bool isLocalBackend, string host, ushort port, string path)
        {
            this.isLocalBackend = isLocalBackend;
            this.host = host;
            this.port = port;
            this.path = path;
        }

        public bool IsLocalBackend
        {
            get { return isLocalBackend; }
        }

        public ushort Port
        {
            get { return port; }
        }

        public string Host
        {
            get { return host; }
        }

        public string Path
        {
            get { return path; }
        }

        public string Arguments
        {
            get;
            set;
        }

        public string WorkingDirectory
        {
            get;
            set;
        }
    }
}
