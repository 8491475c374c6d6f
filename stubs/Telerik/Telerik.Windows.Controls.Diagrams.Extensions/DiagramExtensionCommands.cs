// Stands in for Telerik UI for WPF's DiagramExtensionCommands: the diagram's print command.
using System.Windows.Input;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    public static class DiagramExtensionCommands
    {
        public static RoutedUICommand Print { get; } = new RoutedUICommand("Print", "Print", typeof(DiagramExtensionCommands), new InputGestureCollection { new KeyGesture(Key.P, ModifierKeys.Control) });
    }
}
