/*
 * Wraps delegates as WPF ICommand objects in two forms: a generic one that casts the command
 * parameter to T, and a parameterless one that ignores it. Execute runs the stored action.
 * CanExecute runs the optional predicate and returns true when none was given. When a predicate
 * exists, CanExecuteChanged handlers are attached to CommandManager.RequerySuggested, so WPF
 * re-queries availability on its own cycle.
 */
using System;
using System.Windows.Input;

namespace GlobalizedWizard.Command
{
    internal class RelayCommand<T> : ICommand
    {
        public RelayCommand(Action<T> execute):this(execute,null)
        {            
        }        

        readonly Action<T> _execute = null;
        readonly Predicate<T> _canExecute = null;
        
        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            // A null action is rejected here, so Execute never needs its own null check.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {            
            add
            {
                // Without a predicate CanExecute is always true, so handlers are never subscribed
                // and the command is never re-queried.
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException if the parameter is not a T, and unboxing a
            // null parameter to a value-type T throws NullReferenceException.
            return _canExecute == null ? true : _canExecute((T)parameter);
        }
        
        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    /// <summary>
    /// This form keeps the same contract as the generic one, for commands that take no parameter.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        readonly Action _execute;
        readonly Func<Boolean> _canExecute;
        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }
        public RelayCommand(Action execute, Func<Boolean> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(Object parameter)
        {
            return _canExecute == null ? true : _canExecute();
        }

        public void Execute(Object parameter)
        {
            _execute();
        }
    }
}
