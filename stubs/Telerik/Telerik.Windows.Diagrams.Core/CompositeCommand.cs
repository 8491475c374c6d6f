// Stands in for Telerik UI for WPF's CompositeCommand: runs its commands in order (the stand-in keeps no undo history).
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Telerik.Windows.Diagrams.Core
{
    public class CompositeCommand : UndoableDelegateCommand
    {
        private readonly List<ICommand> commands = new List<ICommand>();

        public CompositeCommand(string name, Action<object> execute = null, Action<object> undo = null, Predicate<object> canExecute = null)
            : base(name, execute, undo, canExecute)
        {
        }

        public IEnumerable<ICommand> Commands
        {
            get { return this.commands; }
        }

        public void AddCommand(ICommand command)
        {
            this.commands.Add(command);
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            this.commands.ForEach(c => c.Execute(parameter));
        }
    }
}
