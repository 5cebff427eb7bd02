/*
 * Manages a single backend agent connection, either by launching a local agent process on a
 * configured or freshly found loopback port, or by recording the host and port of an agent that is
 * already running. Start picks the path from Options, marks the backend running and then notifies
 * start subscribers. ShutDown notifies shutdown subscribers, kills a launched process and clears
 * the connection state. The process Exited callback then finishes cleanup and releases any Start
 * that is waiting. The isShuttingDown, IsRunning and connection fields are shared between these
 * paths, and startLock keeps exit handling from running before a launch has been fully recorded.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
	sealed internal class Backend : IBackend
    {
        internal const int ShutDownWaitLimit = 60;
        /// <summary>
        /// Passed as the id of every Status this class reports.
        /// </summary>
        private const int ServiceId = 21100;
        private string connectedHost;
        private ushort connectedPort;
        /// <summary>
        /// Set by ShutDown only when a process was launched, and set by OnProcessExited while it
        /// cleans up. Start polls this flag until OnProcessExited clears it.
        /// </summary>
        private bool isShuttingDown;
        private Process process;
        private bool isDisposed;

        /// <summary>
        /// Held while the process is started and its id and running state are recorded.
        /// OnProcessExited takes and releases it so that exit handling sees those values already
        /// set.
        /// </summary>
        private readonly object startLock = new object();

        private DataReceivedEventHandler outputHandler;
        private DataReceivedEventHandler errorHandler;

        private Action<IBackend> startHandler;
        private Action<IBackend> shutDownHandler;

        public Backend()
        {
            IsRunning = false;
            isDisposed = false;
        }

        #region event handlers

        /// <summary>
        /// Start polls in 100 ms steps, so this limit allows at most 600 polls, which is 60
        /// seconds.
        /// </summary>
        private const int WAIT_LIMIT_IN_MS = 60000;

        public event DataReceivedEventHandler OutputHandler
        {
            add { outputHandler += value; }
            remove { outputHandler -= value; }
        }

        public event DataReceivedEventHandler ErrorHandler
        {
            add { errorHandler += value; }
            remove { errorHandler -= value; }
        }

        public event Action<IBackend> StartHandler
        {
            add { startHandler += value; }
            remove { startHandler -= value; }
        }

        public event Action<IBackend> ShutDownHandler
        {
            add { shutDownHandler += value; }
            remove { shutDownHandler -= value; }
        }
        #endregion

        public IBackendService BackendService
        {
            get;
            set;
        }

        // The backend options that were used to create this backend.
        public IBackendOptions Options
        {
            get;
            set;
        }

        // Return the "host" this backend has connected to.
        public string ConnectedHost
        {
            // While not running this returns an empty string, whatever the field still holds.
            get 
            {
                if (IsRunning)
                    return connectedHost;
                else
                    return string.Empty;
            }
        }

        // Return the port this backend has connected to.
        public ushort ConnectedPort
        {
            get 
            {
                if (IsRunning)
                    return connectedPort;
                else
                    return 0;
            }
        }

        // Return the process id of this backend.
        public int ProcessId
        {
            get;
            private set;
        }

        // The peer property maintains a client dependent peer value to be associated with this backend.
        // The backend service does not interpret or manipulate this property. 
        public object Peer
        {
            get;
            set;
        }

        // Returns true if this backend has started and not shut down.
        public bool IsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// Try to start a backend - either by starting it up or connecting to a running one.
        /// </summary>
        /// <returns>True if the backend successfully started</returns>
        public bool Start()
        {
            if (isDisposed)
                throw new ObjectDisposedException("Backend object disposed");

            // If we are shutting down, let's wait until it has completely shut down.
            int waitLimitInMs = WAIT_LIMIT_IN_MS;
            // The loop waits for OnProcessExited to finish a previous shutdown. After 60 seconds
            // it gives up and falls through with the flag still set.
            while (isShuttingDown && waitLimitInMs > 0)
            {
                waitLimitInMs -= 100;
                System.Threading.Thread.Sleep(100);
            }

            // An already running backend is not restarted and returns true. If the wait timed out,
            // this returns the current running state, which ShutDown has already cleared, so the
            // call reports failure without starting.
            if (IsRunning || isShuttingDown)
                return IsRunning;

            // A local setting takes priority. A remote setting is used only when its port is
            // non-zero. Otherwise nothing starts and Start returns false.
            if (Options.IsLocalBackend)
            {
                ReportStatus(new Status(ServiceId, StatusSeverity.Information, "Starting local Backend Agent " + this));
                StartLocalBackend();
            }
            else if (Options.Port > 0)
            {
                AttachToRunningBackend();
            }

            // Start subscribers are notified only after a successful start.
            if (IsRunning && startHandler != null)
                startHandler(this);

            return IsRunning;
        }

        /// <summary>
        /// Validate backend options.
        /// </summary>
        /// <returns>False if there is something wrong with the back end options.</returns>
        public bool ValidateOptions()
        {
            // A local backend needs its executable to exist. A remote one needs a non-zero port
            // and a host that is not empty. Failures are shown to the user interactively.
            if (Options == null)
                return false;

            if (Options.IsLocalBackend)
            {
                if (!File.Exists(Options.Path))
                {
                    ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, "Unable to find local Backend Agent at " + Options.Path));
                    return false;
                }
            }
            // We can not connect to a remote back end if we don't know the port number and the host.
            else if (Options.Port == 0 || Options.Host == String.Empty)
            {
                ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, 
                    "You must specify a port in order to connect to a running Backend Agent host"));
                return false;
            }
            return true;
        }

        public void ShutDown()
        {
            if (isDisposed)
                throw new ObjectDisposedException("Backend object disposed");

            // Repeated calls are no-ops once the backend is stopped or a shutdown is in progress.
            if (!IsRunning || isShuttingDown)
                return;

            // If this back end isn't started by us, we only need to tell the local service
            // about it.
            if (process != null)
                isShuttingDown = true;

            // Subscribers are told before the kill. For a launched process the flag is already
            // set, so OnProcessExited does not notify them a second time.
            if (shutDownHandler != null)
                shutDownHandler(this);

            if (process != null)
            {
                try
                {
                    // Killing the process raises Exited asynchronously, and OnProcessExited then
                    // closes the process and clears isShuttingDown. Each of the exceptions below
                    // is only reported, and shutdown continues.
                    process.Kill();
                }
                // These exceptions were caught in "local backend agent" is running and vs exited suddenly.
                // In this case, the process is not running and kill the process was regarded as unhandled operation.
                catch (Win32Exception ex)
                {
                    ReportStatus(new Status(ServiceId, StatusSeverity.Error,
                                                    "Exception thrown while shutting down back end " + this, ex));
                }
                catch (NotSupportedException ex)
                {
                    ReportStatus(new Status(ServiceId, StatusSeverity.Error,
                                                    "Exception thrown while shutting down back end " + this, ex));
                }
                catch (InvalidOperationException ex)
                {
                    ReportStatus(new Status(ServiceId, StatusSeverity.Error,
                                                    "Exception thrown while shutting down back end " + this, ex));
                }
            }

            // Clearing the state here completes shutdown for an attached backend, which has no
            // process. A launched one is cleared again in OnProcessExited.
            IsRunning = false;
            connectedHost = string.Empty;
            connectedPort = 0;

            ReportStatus(new Status(ServiceId, StatusSeverity.Information, "Backend shutdown " + this));
        }

        /// <summary>
        /// Dispose backend process object
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            // Runs before isDisposed is set, because ShutDown throws once the object is disposed.
            ShutDown();
            
            if (process != null)
            {
                // Detaching the handlers stops callbacks from reaching this object after disposal.
                process.OutputDataReceived -= OnOutputDataReceived;
                process.ErrorDataReceived -= OnErrorDataReceived;
                process.Exited -= OnProcessExited;
                process.Dispose();
            }
            
            isDisposed = true;
        }

        /// <summary>
        /// Provide human readable name for back end.
        /// </summary>
        public override string ToString()
        {
            if (Options != null)
            {
                string host = IsRunning ? connectedHost : Options.Host;
                ushort port = IsRunning ? connectedPort : Options.Port;

                if (!Options.IsLocalBackend)
                    return host + ":" + port;
                if (ProcessId <= 0)
                    return Path.GetFileName(Options.Path) + " " + host + ":" + port;
                else
                    return Path.GetFileName(Options.Path) + "(pid:" + ProcessId + ") " + host + ":" + port;
            }
            return "Empty Backend Agent handler";
        }

        // Find any port number that are available for us
        private static int FindAvailablePort()
        {
            // Port 0 lets the operating system pick a free port. The listener is closed at once so
            // that the agent can bind that port itself.
            TcpListener listener = new TcpListener(new IPAddress(0x0100007f /* localhost */), 0);
            listener.Start();

            int ret = ((IPEndPoint)listener.LocalEndpoint).Port;

            listener.Server.Close();

            return ret;
        }

        // Connect to a running back end
        private void AttachToRunningBackend()
        {
            // No connection is attempted here. The backend is only marked running with the
            // configured host and port.
            Debug.WriteLine("Using running back end at {0}:{1}", Options.Host, Options.Port);
            connectedPort = Options.Port;
            connectedHost = Options.Host;

            if (!IsRunning)
                IsRunning = true;

            Debug.WriteLine("Back end running");
        }

        // Starts a backend automatically
        private void StartLocalBackend()
        {
            if (IsRunning)
                return;

            if (File.Exists(Options.Path))
            {
                try
                {
                    // A local agent is always addressed on loopback. The port comes from Options,
                    // or is found when that port is 0.
                    connectedHost = "127.0.0.1";
                    connectedPort = Options.Port;

                    if (connectedPort == 0)
                    {
                        try
                        {
                            // Any failure, including a port that does not fit in a ushort, is
                            // reported and leaves the backend not running.
                            connectedPort = Convert.ToUInt16(FindAvailablePort());
                        }
                        catch (Exception ex)
                        {
                            ReportStatus(new Status(ServiceId, StatusSeverity.Error,
                                "Error finding an available port number " + ex.Message));
                            IsRunning = false;
                            return;
                        }
                        if (connectedPort == 0)
                        {
                            IsRunning = false;
                            return;
                        }
                    }
                    // The command line is built as the delimiter, then the port argument joined
                    // with the number, then a space and the caller's Arguments. For example, port
                    // 5000 with Arguments "-v" ends with "5000 -v".
                    StringBuilder argBuilder = new StringBuilder();
                    argBuilder.Append(Resources.BackendArgumentDelimiter);
                    argBuilder.Append(Resources.BackendArgumentPort + connectedPort);
                    argBuilder.Append(" " + Options.Arguments);
                    process = new Process
                    {
                        StartInfo =
                        {
                            FileName = Options.Path,
                            UseShellExecute = false,
                            Arguments = argBuilder.ToString(),
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true,
                            WorkingDirectory = Options.WorkingDirectory,
                            ErrorDialog = true,
                        }
                    };

                    // Re-add current environment var "Path" for start up process
                    // because of a defect in ESK6 (dbg40654)
                    string envPath = Environment.GetEnvironmentVariable("path");
                    // The current process's Path with the working directory appended, so "A;B"
                    // becomes "A;B;<working directory>". The old entry is removed first because
                    // adding a key that already exists throws.
                    envPath += ";";
                    envPath += Options.WorkingDirectory;
                    process.StartInfo.EnvironmentVariables.Remove("Path");
                    process.StartInfo.EnvironmentVariables.Add("Path", envPath);

                    // We needs some callbacks for information from stdout and stderr, 
                    // and Process.Exited().
                    process.OutputDataReceived += OnOutputDataReceived;
                    process.ErrorDataReceived += OnErrorDataReceived;
                    process.Exited += OnProcessExited;
                    // Without this setting the Exited event, and therefore OnProcessExited, would
                    // never fire.
                    process.EnableRaisingEvents = true;

                    lock (startLock)
                    {
                        process.Start();
                        // The id is read inside the lock, so an immediate exit cannot reset it
                        // first.
                        ProcessId = process.Id;

                        // This two methods needs to be called explicitly to
                        // attach out output and error handlers.
                        TryToAttachToStdErr();
                        // Failure to begin reading either stream is only reported and does not
                        // stop the backend from being marked running.
                        TryToAttachToStdOut();

                        ReportStatus(new Status(ServiceId, StatusSeverity.Information,
                            "Process: " + process.StartInfo.FileName + process.StartInfo.Arguments));

                        IsRunning = true;
                    }
                }
                catch (ObjectDisposedException ex)
                {
                    // For each start failure the user is shown an error and the backend stays not
                    // running.
                    ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, 
                        "The back end process could not be started since it has already been disposed.", ex));
                    IsRunning = false;
                }
                catch (InvalidOperationException ex)
                {
                    ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, 
                        "The back end process could not be started since the process parameters was incorrect.", ex));
                    IsRunning = false;
                }
                catch (Win32Exception ex)
                {
                    ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, "The back end process could not be started.", ex));
                    IsRunning = false;
                }
            }
            else
            {
                // A missing executable leaves the backend stopped without a report here, because
                // ValidateOptions reports it when the backend is created.
                IsRunning = false;
            }
        }

        private void TryToAttachToStdOut()
        {
            try
            {
                process.BeginOutputReadLine();
            }
            catch (InvalidOperationException exception)
            {
                ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, "Unable to attach to stdout.", exception));
            }
        }

        private void TryToAttachToStdErr()
        {
            try
            {
                process.BeginErrorReadLine();
            }
            catch (InvalidOperationException exception)
            {
                ReportStatusInteractive(new Status(ServiceId, StatusSeverity.Error, "Unable to attach to stderr.", exception));
            }
        }

        /// <summary>
        /// Shows the status to the user, while ReportStatus writes to the backend output pane.
        /// </summary>
        private void ReportStatusInteractive(IStatus status)
        {
            ATServiceProvider.StatusService.ReportStatusInteractive(status);
        }

        private void ReportStatus(IStatus status)
        {
            ATServiceProvider.StatusService.ReportStatus(status, Resources.BackendOutputPane);
        }

        private void OnOutputDataReceived(object sender, DataReceivedEventArgs args)
        {
            // Null Data marks the end of a redirected stream and is not forwarded.
            if (outputHandler != null && args.Data != null)
                outputHandler(sender, args);
        }

        private void OnErrorDataReceived(object sender, DataReceivedEventArgs args)
        {
            if (errorHandler != null && args.Data != null)
                errorHandler(sender, args);
        }

        private void OnProcessExited(object sender, EventArgs e)
        {
            // Waits until StartLocalBackend has finished recording the launched process.
            lock (startLock)
            {
            }
            // Records whether ShutDown started this exit. Setting the flag makes any concurrent
            // Start wait until cleanup ends.
            bool shuttingDown = isShuttingDown;
            isShuttingDown = true;
            IsRunning = false;
            connectedHost = string.Empty;
            connectedPort = 0;

            // Subscribers are notified here only for exits that ShutDown did not start.
            if (!shuttingDown && shutDownHandler != null)
                shutDownHandler(this);

            int? exitCode = null;
            if (process != null)
            {
                try
                {
                    // If the exit code cannot be read it stays null and no exit report is made.
                    exitCode = process.ExitCode;
                }
                catch (Exception ) // We don't care about exceptions here.
                {
                }

                process.Close();
            }

            ProcessId = 0;
            // Clearing the flag releases Start's wait loop.
            isShuttingDown = false;

            // Reported with error severity for any readable exit code, including the exit after a
            // kill.
            if (exitCode != null)
                ReportStatus(new Status(ServiceId, StatusSeverity.Error, "The back end process exited with code " + exitCode));
        }
    }
}
