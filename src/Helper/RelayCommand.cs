/*
 * Adapts delegates to WPF's ICommand: Execute runs the stored action and CanExecute asks the
 * optional predicate, treating a missing predicate as always allowed.
 */
using System;
using System.Windows.Input;

namespace TrackPilotOrderUpload.Helper
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        public RelayCommand(Action<object> execute)
          : this(execute, null)
        {
        }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            return _canExecute == null || _canExecute(parameters);
        }
        /// <summary>
        /// Handlers attach to CommandManager.RequerySuggested, so WPF re-queries CanExecute by
        /// itself after input and focus changes instead of the command raising the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameters)
        {
            _execute(parameters);
        }
    }
}
