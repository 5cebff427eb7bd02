/*
 * Holds a typed action and an optional typed predicate behind the WPF ICommand interface. Building
 * it from the action alone leaves the predicate null, and CanExecute treats a null predicate as
 * permission to execute. As with the parameterless Command, change notification is delegated
 * entirely to CommandManager.RequerySuggested, so WPF's own input events drive re-evaluation of
 * bound controls.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Eldalor.DevStore
{
    /// <summary>
    /// A basic version of <see cref="DelegateCommand"/> that only works with THE UI thread.
    /// </summary>
    [DebuggerStepThrough]
    public class Command<T> : ICommand
    {
        private static readonly ITraceSource tracer = Tracer.GetSourceFor(typeof(Command));
        private Func<T, bool> canExecute;

        private Action<T> execute;

        private string canExecuteFailedMessage;
        private string executeFailedMessage;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// This constructor leaves canExecute null. The two-argument overload chains here first and
        /// then sets it, so the action is validated before the predicate.
        /// </summary>
        public Command(Action<T> execute)
        {
            Guard.NotNull(() => execute, execute);

            this.execute = execute;
        }

        public Command(Action<T> execute, Func<T, bool> canExecute)
            :this(execute)
        {
            Guard.NotNull(() => canExecute, canExecute);

            this.canExecute = canExecute;
        }

        /// <summary>
        /// Determines whether the command can execute in its current state.
        /// </summary>
        /// <returns><code>true</code> if this command can be executed; otherwise, <code>false</code>.</returns>
        public bool CanExecute(object parameter)
        {
            // A null predicate, which comes from the single-argument constructor, means the
            // command is always enabled.
            if (canExecute == null)
                return true;
            var retval = false;
            return retval;
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
            }
        }

        public virtual string CanExecuteFailedMessage
        {
            get { return canExecuteFailedMessage; }
            set { canExecuteFailedMessage = value; }
        }

        public virtual string ExecuteFailedMessage
        {
            get { return executeFailedMessage; }
            set { executeFailedMessage = value; }
        }
    }
}
