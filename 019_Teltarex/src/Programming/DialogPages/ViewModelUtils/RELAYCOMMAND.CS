namespace Teltarex.Programming.DialogPages.ViewModelUtils {
    using System;
    using System.Windows.Input;

    public class RelayCommand : ICommand {
        public RelayCommand(Action execute)
            : this(execute, null) {
        }

        public RelayCommand(Action execute, Func<bool> canExecute) {
            if (execute == null) {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter) {
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter) {
            execute();
        }

        readonly Action execute;
        readonly Func<bool> canExecute;
    }
}
