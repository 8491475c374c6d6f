// Stands in for Telerik UI for WPF's UndoableDelegateCommand: a named command with its undo action.
using System;
using System.Windows.Input;

namespace Telerik.Windows.Diagrams.Core
{
    public class UndoableDelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Action<object> undo;
        private readonly Predicate<object> canExecute;

        public UndoableDelegateCommand(string name, Action<object> execute, Action<object> undo, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.undo = undo;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute()
        {
            this.Execute(null);
        }

        public void Undo()
        {
            this.Undo(null);
        }

        public virtual void Execute(object parameter)
        {
            this.execute?.Invoke(parameter);
        }

        public virtual void Undo(object parameter)
        {
            this.undo?.Invoke(parameter);
        }
    }
}
