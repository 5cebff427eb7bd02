using System.Windows;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Implementations
{
    /// <summary>
    /// Provides the dispatcher for the trace view window.
    /// For non unit testing purposes where the thread need to be switched.
    /// </summary>
    public class TraceViewDispatcher : IDispatcher
    {
        /// <summary>
        /// Runs the method asynchronously on the UI thread of the application.
        /// </summary>
        /// <param name="method">method which will run in UI thread</param>
        public void BeginInvoke(System.Delegate method)
        {
            // Queues the delegate on the application's dispatcher and returns without waiting.
            // Application.Current is null when no WPF Application is running.
            Application.Current.Dispatcher.BeginInvoke(method);
        }
    }
}
