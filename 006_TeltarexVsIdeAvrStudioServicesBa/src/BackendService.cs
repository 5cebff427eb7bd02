using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
	internal class BackendService : IBackendService, SBackendService
    {
        #region class construction, finalization

        public BackendService()
        {
            // Set global environment var to share my process id with back end agents
            Environment.SetEnvironmentVariable("TELTAREX_AVRDBG_CONTROLLING_PROCESS", Process.GetCurrentProcess().Id.ToString());
        }

        #endregion

        #region interface methods

        /// <summary>
        /// Fired when a backend is added to the service, e.g. backend started.
        /// </summary>
        public event Action<IBackend> BackendAdded;

        /// <summary>
        /// Fired when a backend is removed, e.g. disconnected or its process exited.
        /// </summary>
        public event Action<IBackend> BackendRemoved;

        /// <summary>
        /// A list of all contained backends
        /// </summary>
        private List<IBackend> backends = new List<IBackend>();
        public IEnumerable<IBackend> Backends
        {
            // The live list is exposed; changing the collection while a caller enumerates it
            // breaks that enumeration.
            get { return backends; }
        }

        public BackendServiceOptions BackendServiceOptions
        {
            get;
            set;
        }

        public OptionsPage.GdbSettingsOptions GdbSettingsOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Creates and starts a back end to communicate with.
        /// </summary>
        /// <param name="myBackendOptions">Backend options that specify how the back end will be created and started.
        /// Use this parameter to specify a non-default back end.
        /// </param>
        /// <returns>a handle to the new back end.</returns>
        public IBackend CreateBackend(IBackendOptions myBackendOptions)
        {
            if (myBackendOptions == null)
                return null;

            // Options is set before ValidateOptions, which returns false on null options.
            Backend backend = new Backend 
            { 
                Options = myBackendOptions, 
                BackendService = this 
            };

            if (!backend.ValidateOptions())
                return null;

            // The backend is added but not started; the caller must call Start.
            AddBackend(backend);
            return backend;
        }

        /// <summary>
        /// Dispose a specific backend.
        /// </summary>
        public void RemoveBackend(IBackend backend)
        {
            if (backend == null)
                return;

            // The backend is disposed, which shuts it down, before BackendRemoved fires, so
            // subscribers see a stopped backend.
            backends.Remove(backend);
            backend.Dispose();
            BackendRemoved?.Invoke(backend);
        }

        private void AddBackend(IBackend backend)
        {
            backends?.Add(backend);
            BackendAdded?.Invoke(backend);
        }

        #endregion
    }
}
