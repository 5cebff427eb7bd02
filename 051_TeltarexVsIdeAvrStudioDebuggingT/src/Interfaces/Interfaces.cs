using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces
{
    /// <summary>
    /// Runs work on the thread of the view.
    /// </summary>
    public interface IDispatcher
    {
        void BeginInvoke(Delegate method);
    }

    public enum TraceAction
    {
        Start,
        Stop
    }

    public class TraceActionEventArgs : EventArgs
    {
        public TraceActionEventArgs(TraceAction traceAction)
        {
            TraceAction = traceAction;
        }

        public TraceAction TraceAction { get; private set; }
    }

    /// <summary>
    /// Tells the tabs when tracing starts and stops.
    /// </summary>
    public interface ITraceStatusIndicator
    {
        event EventHandler<TraceActionEventArgs> TraceStatusChanged;
    }
}
