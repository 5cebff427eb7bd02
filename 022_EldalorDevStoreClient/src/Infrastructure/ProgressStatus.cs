using System;

namespace Eldalor.DevStore.Client.Infrastructure
{    
    /// <summary>
    /// A simple <see cref="IProgressStatus{T}" /> event publisher that raises an event with the provided progress.
    /// </summary>
    public class ProgressStatus<T> : IProgressStatus<T> 
    {
        /// <summary>
        /// Starts as an empty handler, so NotifyProgress can invoke it without a null check even
        /// when nobody has subscribed.
        /// </summary>
        private EventHandler<ValueEventArgs<T>> progress = (sender, args) => { };

        /// <summary>
        /// Event to be raised when progress has been notified with <see cref="NotifyProgress"/>.
        /// </summary>
        public event EventHandler<ValueEventArgs<T>> Progress
        {
            add 
            {
                EventHandler<ValueEventArgs<T>> current;
                do
                {
                    current = progress;
                    var desired = (EventHandler<ValueEventArgs<T>>)Delegate.Combine(current, value);
                    // Lock-free add: if another thread replaced the delegate between the read and
                    // this compare-exchange, the loop retries so no subscriber is lost.
                    if (System.Threading.Interlocked.CompareExchange(ref progress, desired, current) == current)
                        break;
                }
                while (true);
            }
            remove 
            {
                EventHandler<ValueEventArgs<T>> current;
                do
                {
                    current = progress;
                    var desired = (EventHandler<ValueEventArgs<T>>)Delegate.Remove(current, value);
                    // Same retry loop as add, so a concurrent add and remove cannot overwrite each
                    // other.
                    if (System.Threading.Interlocked.CompareExchange(ref progress, desired, current) == current)
                        break;
                }
                while (true);
            }
        }

        /// <summary>
        /// Notifies progress posting the <see cref="Progress" /> event.
        /// </summary>
        public virtual void NotifyProgress(object sender, T progress)
        {
            // Handlers run synchronously on the caller's thread.
            this.progress(sender, new ValueEventArgs<T>(progress));
        }
    }
}
