// A command that runs an action, enabled while its condition holds.
using System;
using System.Windows.Input;

namespace Teltarex.VsIde.AvrStudio.Utils.Command
{
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// The action is required, since Execute calls it without a check; the constructor throws
        /// ArgumentNullException for a null action.
        /// </summary>
        private readonly Action _execute;
        /// <summary>
        /// Optional; when null, CanExecute reports true, so a command built with only an action is
        /// always enabled.
        /// </summary>
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute) : this(execute, null) { }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are passed straight to CommandManager.RequerySuggested, so bound controls
        /// re-query CanExecute whenever WPF's command manager suggests it, not on a call from this
        /// class.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // The command parameter is ignored here and in Execute.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
