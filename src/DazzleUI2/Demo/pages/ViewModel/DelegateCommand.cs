/*
 * Two ICommand implementations for binding controls to view-model actions. DelegateCommand runs a
 * parameterless action and is switched by setting IsEnabled, which raises CanExecuteChanged
 * itself. RelayCommand takes an optional predicate and leaves requerying to WPF's CommandManager.
 */
using System;
using System.Windows.Input;

namespace DazzleUI2.Demo.pages.ViewModel
{
    class DelegateCommand : ICommand
    {
        readonly Action action;
        bool isEnabled;

        public DelegateCommand(Action action)
        {
            this.action = action;
            isEnabled = true;
        }

        public void Execute(object parameter)
        {
            // Runs even when isEnabled is false; only bound controls consult CanExecute, and the
            // parameter is ignored.
            action();
        }

        public  bool CanExecute(object parameter)
        {
          return  isEnabled;
        }

        /// <summary>
        /// Raises CanExecuteChanged only on a real change, on whichever thread sets the value.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnCanExecuteChanged();
                }
            }
        }

        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            // Copying to a local prevents a null call if the last handler unsubscribes between the
            // check and the call.
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    ///  MVVM Command Implementation
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
            : this(_ => execute(), _ => canExecute())
        {
        }

        public RelayCommand(Action execute)
            : this(_ => execute(), null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Only execute is required; a null canExecute makes CanExecute always return true.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested, so CanExecute is re-read
            // only when WPF suggests a requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
