/*
 * Wraps a parameterless action and a boolean predicate as a WPF ICommand, ignoring the command
 * parameter throughout. Execute checks the predicate again before running the action, so a stale
 * enabled state in the UI cannot run it. The command never raises re-query notifications itself.
 * Subscribers are handed to CommandManager.RequerySuggested, so WPF decides when bound controls
 * re-evaluate CanExecute.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Eldalor.DevStore
{
    /// <summary>
    /// A basic version of <see cref="DelegateCommand"/> that only works with THE UI thread.
    /// </summary>
    [DebuggerStepThrough]
    public class Command : ICommand
    {
        private static readonly ITraceSource tracer = Tracer.GetSourceFor(typeof(Command));
        private Func<bool> canExecute;

        private Action execute;

        private string canExecuteFailedMessage;
        private string executeFailedMessage;

        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight onto the global RequerySuggested event, so the command keeps no
            // handler list of its own.
            add { CommandManager.RequerySuggested += value;  }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public Command(Action execute)
            :this(execute, () => true)
        {
        }

        public Command(Action execute, Func<bool> canExecute)
        {
            Guard.NotNull(() => execute, execute);
            Guard.NotNull(() => canExecute, canExecute);

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Determines whether the command can execute in its current state.
        /// </summary>
        /// <returns><code>true</code> if this command can be executed; otherwise, <code>false</code>.</returns>
        public bool CanExecute(object parameter)
        {
            // The predicate runs on every query WPF makes, and the parameter is not passed to it.
            var retval = canExecute();

            return retval;
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute();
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
