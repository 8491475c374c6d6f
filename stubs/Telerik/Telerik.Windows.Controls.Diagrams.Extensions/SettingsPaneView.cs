// Stands in for Telerik UI for WPF's SettingsPaneView: marks the editors of a settings pane (EditorPropertyName names
// the property of the item being edited that the editor shows) and announces each editor (RegisterEditorEvent).
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    public class SettingsPaneView : ContentControl
    {
        public static readonly DependencyProperty EditorPropertyNameProperty = DependencyProperty.RegisterAttached(
            "EditorPropertyName", typeof(string), typeof(SettingsPaneView));

        public static readonly RoutedEvent RegisterEditorEvent = EventManager.RegisterRoutedEvent(
            "RegisterEditor", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(SettingsPaneView));

        public static string GetEditorPropertyName(DependencyObject element)
        {
            return (string)element.GetValue(EditorPropertyNameProperty);
        }

        public static void SetEditorPropertyName(DependencyObject element, string value)
        {
            element.SetValue(EditorPropertyNameProperty, value);
        }
    }
}
