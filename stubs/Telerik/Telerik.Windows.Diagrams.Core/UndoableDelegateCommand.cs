// Stands in for Telerik UI for WPF's UndoableDelegateCommand: a named command that runs its action (the stand-in keeps
// no undo history, so the undo action is never run).
using System;
using System.Windows.Input;

namespace Telerik.Windows.Diagrams.Core
{
    public class UndoableDelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public UndoableDelegateCommand(string name, Action<object> execute, Action<object> undo, Predicate<object> canExecute = null)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute()
        {
            this.Execute(null);
        }

        public virtual void Execute(object parameter)
        {
            this.execute?.Invoke(parameter);
        }
    }
}
