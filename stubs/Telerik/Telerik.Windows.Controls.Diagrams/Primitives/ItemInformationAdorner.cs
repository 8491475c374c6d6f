// Stands in for Telerik UI for WPF's ItemInformationAdorner: its AdditionalContent (a diagram's settings pane) is what
// RadDiagram opens beside the item whose additional content is activated.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Diagrams.Primitives
{
    public class ItemInformationAdorner : Control
    {
        public static readonly DependencyProperty AdditionalContentProperty = DependencyProperty.RegisterAttached(
            "AdditionalContent", typeof(object), typeof(ItemInformationAdorner));

        public static object GetAdditionalContent(DependencyObject element)
        {
            return element.GetValue(AdditionalContentProperty);
        }

        public static void SetAdditionalContent(DependencyObject element, object value)
        {
            element.SetValue(AdditionalContentProperty, value);
        }
    }
}
