// Stands in for Telerik UI for WPF's DiagramCommands: the diagram's edit commands.
using System.Windows.Input;

namespace Telerik.Windows.Controls.Diagrams
{
    /// <summary>
    /// Only three commands; Telerik's also has Undo, Redo, Cut and SelectAll.
    /// </summary>
    public static class DiagramCommands
    {
        public static RoutedUICommand Copy { get; } = new RoutedUICommand("Copy", "Copy", typeof(DiagramCommands), new InputGestureCollection { new KeyGesture(Key.C, ModifierKeys.Control) });

        public static RoutedUICommand Paste { get; } = new RoutedUICommand("Paste", "Paste", typeof(DiagramCommands), new InputGestureCollection { new KeyGesture(Key.V, ModifierKeys.Control) });

        public static RoutedUICommand Delete { get; } = new RoutedUICommand("Delete", "Delete", typeof(DiagramCommands), new InputGestureCollection { new KeyGesture(Key.Delete) });
    }
}
