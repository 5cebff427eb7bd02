/*
 * Tools/Options page holding the backend agent settings, including a path, host, port, local-start
 * flag and two timeouts. The port and local-start setters depend on each other, with a tri-state
 * field recording whether local start was ever set. Applying the page forces loopback and an
 * automatic port for a local agent, saves the settings and restarts the default backend through
 * the package when its options changed.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    /// <summary>
    /// Options displayed on "Tools/Options" tree under "Backend Agent"
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("283C2644-4092-49F9-836C-EE848BFD13FF")]
    public class BackendServiceOptions : DialogPage
    {
        [Category("Backend Agent Setup"), DisplayName("Backend Agent Path"),
        Description("Specify a custom path for the backend agent. This is only used if Start Local Backend Agent is enabled.")]
        public string TeltarexDebuggerPath
        {
            get { return backendPath; }
            set { backendPath = value; }
        }

        [Category("Backend Agent Setup"), DisplayName("Backend Host IP Address"),
        Description("Specify a host IP address for the backend agent.")]
        public string TeltarexBackendHostIp
        {
            get { return backendHostIp; }
            set { backendHostIp = value; }
        }

        /// <summary>
        /// A value of 0 means the port is chosen automatically for a local agent.
        /// </summary>
        private ushort backendTcpPort = 0;
        [Category("Backend Agent Setup"), DisplayName("Backend Agent Port"), 
        Description("Specify a custom port for communication with the backend agent. If Start Local Backend Agent is enabled, this is set to '0' to auto-detect an available port.")]
        public ushort TeltarexDebuggerPort
        {
            get { return backendTcpPort; }
            // Example: before local start is set, a value of 0 becomes 4711 and 5000 stays 5000.
            // With local start on, any value stores 0.
            set
            {
                // Until StartLocalDebugger is first set, the value is kept, so a remote setup's
                // port survives being set before it.
                if (startLocalDebugger == 1)
                    backendTcpPort = 0;
                else
                    backendTcpPort = value == 0 ? (ushort)4711 : value;
            }
        }

        [Category("Backend Agent Setup"), DisplayName("Start Local Backend Agent"), 
        Description("Specify if Fabrikam IDE should start a local backend agent (default is true).")]
        public bool StartLocalDebugger
        {
            get { return startLocalDebugger != 0; }
            // Turning local start off turns an automatic port of 0 into 4711. Turning it on stores
            // 0.
            set
            {
                if (!value && backendTcpPort == 0)
                    backendTcpPort = 4711;

                if (value)
                    backendTcpPort = 0;

                startLocalDebugger = value ? 1 : 0;
            }
        }

        string backendPath = string.Empty;
        string backendHostIp = "127.0.0.1";
        /// <summary>
        /// 2 means never set and reads as true, 1 means set to true, and 0 means false.
        /// </summary>
        int startLocalDebugger = 2; //default -> Yes (value = true)
        /// <summary>
        /// Connection timeout in seconds. The communication timeout below is in milliseconds.
        /// </summary>
        int connectionTimeout = 300;
        int commTimeout = 20000;

        [Category("Backend Agent Setup"), DisplayName("Connection Timeout (s)"),
        Description("Specifies a custom timeout value in seconds for connection timeout to the backend agent. The change takes effect immediately.")]
        public int ConnectionTimeout
        {
            get { return connectionTimeout; }
            set { connectionTimeout = value; }
        }

        [Category("Communication"), DisplayName("Communication Timeout (ms)"),
        Description("Specifies a custom timeout value in milliseconds for communication with the backend agent. The change takes effect immediately.")]
        public int CommunicationTimeout
        {
            get { return commTimeout; }
            set { commTimeout = value; }
        }

        public BackendServicePackage BackendServicePackage
        { private get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override IWin32Window Window
        {
            get
            {
                // Each access builds a new control that is bound to this page.
                page = new BackendServiceOptionsUserControl();
                page.OptionsPage = this;
                page.Initialize();
                return page;
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            base.OnActivate(e);
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            // Only an explicit true (1) forces the host and port. The unset default of 2 leaves
            // them as they are.
            if (startLocalDebugger == 1)
            {
                TeltarexBackendHostIp = "127.0.0.1";
                backendTcpPort = 0;
            }
            ApplyChanges(e); 
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
        }

        protected void ApplyChanges(PageApplyEventArgs e)
        {
            // The settings are saved first, so the change check compares the default backend
            // against the new values.
            base.OnApply(e);
            if (this.BackendServicePackage != null)
            {
                if (this.BackendServicePackage.IsDefaultBackendOptionsChanged())
                    this.BackendServicePackage.RestartDefaultBackend();
            }
        }

        BackendServiceOptionsUserControl page;
    }
}
