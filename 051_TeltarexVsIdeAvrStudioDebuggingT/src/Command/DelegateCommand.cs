/*
 * A WPF command that runs a given action. When a chosen property of a source object changes, it
 * tells bound controls to ask CanExecute again.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Command
{
    /// <summary>
    /// A command whose state is asked again when a named property of a source changes.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        /// <summary>
        /// Returns the command itself so several sources can be chained. The event is raised
        /// through the dispatcher, so bound controls re-query on its thread.
        /// </summary>
        public DelegateCommand ListenOn(INotifyPropertyChanged source, string propertyName, Dispatcher dispatcher)
        {
            source.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == propertyName)
                    dispatcher.BeginInvoke(new Action(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty)));
            };
            return this;
        }
    }
}
