/*
 * Carries toolbar toggles and trace start or stop from the trace view to its listeners through one
 * shared instance. Each publish call raises its event synchronously on the caller's thread. The
 * hit-count and highlight calls also store the new state, so a listener that subscribes later can
 * read it from the properties.
 */
using System;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView
{
    public class ToggleStateEventArgs : EventArgs
    {
        public ToggleStateEventArgs(bool on)
        {
            On = on;
        }

        public bool On { get; private set; }
    }

    /// <summary>
    /// Carries the trace view's toolbar state to the editor parts.
    /// </summary>
    internal interface ITraceViewEventPublisher
    {
        bool HitCount { get; }
        bool HighlightCode { get; }
        event EventHandler<ToggleStateEventArgs> ToggleHitCount;
        event EventHandler<ToggleStateEventArgs> ToggleHighlight;
        event EventHandler<TraceActionEventArgs> TraceActionChanged;
        void PublishHitCountChangeEvent(bool on);
        void PublishHighlightChangeEvent(bool on);
        void PublishTraceActionChangeEvent(TraceAction action);
    }

    internal class TraceViewEventPublisher : ITraceViewEventPublisher
    {
        /// <summary>
        /// One shared instance lets publishers and subscribers meet on the same events.
        /// </summary>
        public static readonly TraceViewEventPublisher Instance = new TraceViewEventPublisher();

        public bool HitCount { get; private set; }
        public bool HighlightCode { get; private set; }

        public event EventHandler<ToggleStateEventArgs> ToggleHitCount;
        public event EventHandler<ToggleStateEventArgs> ToggleHighlight;
        public event EventHandler<TraceActionEventArgs> TraceActionChanged;

        public void PublishHitCountChangeEvent(bool on)
        {
            // The state is stored before the event is raised, so handlers that read HitCount see
            // the new value.
            HitCount = on;
            ToggleHitCount?.Invoke(this, new ToggleStateEventArgs(on));
        }

        public void PublishHighlightChangeEvent(bool on)
        {
            HighlightCode = on;
            ToggleHighlight?.Invoke(this, new ToggleStateEventArgs(on));
        }

        public void PublishTraceActionChangeEvent(TraceAction action)
        {
            // Trace actions are not stored, so only current subscribers learn of them.
            TraceActionChanged?.Invoke(this, new TraceActionEventArgs(action));
        }
    }
}
