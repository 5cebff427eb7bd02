/*
 * Declares the contracts for back end agents. IBackendOptions says where a back end runs and how
 * it is started, IBackend is one agent with output, error, start and shutdown events, and
 * IBackendService creates, lists and removes agents and carries the option pages. SBackendService
 * declares no members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.Services.BackendService
{
    /// <summary>
    /// How a back end is started or reached.
    /// </summary>
    public interface IBackendOptions
    {
        /// <summary>
        /// Host and Port are read-only here, while Arguments and WorkingDirectory also have
        /// setters, so a caller can change how a process is launched after the options are built.
        /// </summary>
        bool IsLocalBackend { get; }
        ushort Port { get; }
        string Host { get; }
        string Path { get; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
    }

    /// <summary>
    /// A back end agent that was started here or attached to.
    /// </summary>
    public interface IBackend : IDisposable
    {
        event DataReceivedEventHandler OutputHandler;
        event DataReceivedEventHandler ErrorHandler;
        event Action<IBackend> StartHandler;
        event Action<IBackend> ShutDownHandler;

        IBackendService BackendService { get; set; }
        IBackendOptions Options { get; set; }
        string ConnectedHost { get; }
        ushort ConnectedPort { get; }
        int ProcessId { get; }
        /// <summary>
        /// Typed as object, so the interface puts no constraint on what is attached here.
        /// </summary>
        object Peer { get; set; }
        bool IsRunning { get; }

        bool Start();
        void ShutDown();
    }

    public interface IBackendService
    {
        event Action<IBackend> BackendAdded;
        event Action<IBackend> BackendRemoved;

        IEnumerable<IBackend> Backends { get; }
        BackendServiceOptions BackendServiceOptions { get; set; }
        OptionsPage.GdbSettingsOptions GdbSettingsOptions { get; set; }

        /// <summary>
        /// The options passed in decide whether the new back end is local or remote.
        /// </summary>
        IBackend CreateBackend(IBackendOptions myBackendOptions);
        /// <summary>
        /// BackendRemoved is the counterpart of BackendAdded for the backends this service lists.
        /// </summary>
        void RemoveBackend(IBackend backend);
    }

    public interface SBackendService
    {
    }
}
