/*
 * Sets up a service host for each test. The constructor installs the framework resolver, registers
 * a status log whose errors tests read, and publishes the container through the static
 * ATServiceProvider. Dispose clears that static provider, which is why the tests using this host
 * share one xUnit collection and do not run side by side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Windows;
using ObvaFen.Services;
using Tests.Tool;

namespace Tests.CoreServices
{
    /// <summary>
    /// The host the core services run in: a service container with the status service, handed to
    /// ATServiceProvider.
    /// </summary>
    internal class CoreHost : IDisposable
    {
        public readonly ServiceContainer Services = new ServiceContainer();
        /// <summary>
        /// The status log's own list, so tests see each error as it is reported.
        /// </summary>
        public readonly List<string> Errors;

        public CoreHost()
        {
            PresentationFrameworkResolver.Install();
            Errors = AddStatusService(Services);
            ATServiceProvider.SetServiceProvider(Services);
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
        }

        /// <summary>
        /// Kept out of line so the JIT need not load StatusLog's type while compiling the
        /// constructor, which lets the resolver be installed first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> AddStatusService(ServiceContainer services)
        {
            var log = new StatusLog();
            services.AddService(typeof(SStatusReportService), log);
            return log.Errors;
        }

    }
}
