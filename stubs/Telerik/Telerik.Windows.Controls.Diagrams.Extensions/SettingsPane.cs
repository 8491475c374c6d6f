// Stands in for Telerik UI for WPF's SettingsPane: the content a diagram opens for one item. Each time the diagram
// opens it, every editor inside (a ContentPresenter with SettingsPaneView.EditorPropertyName) is shown that property of the
// item and announced to the diagram through SettingsPaneView.RegisterEditorEvent.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    /// <summary>
    /// This pane shows only its own Content and fills the marked editors in it, whereas Telerik's
    /// SettingsPane comes with its own tabbed editors (Home, Size, Style and Text).
    /// </summary>
    public class SettingsPane : ContentControl
    {
        public static readonly DependencyProperty DiagramProperty = DependencyProperty.Register(
            "Diagram", typeof(RadDiagram), typeof(SettingsPane), new PropertyMetadata(null, OnDiagramChanged));

        public SettingsPane()
        {
            this.Loaded += (s, e) =>
            {
                this.Diagram = this.Diagram ?? (this.Parent as Popup)?.PlacementTarget as RadDiagram;
                this.ShowItem(this.Diagram?.SelectedItem);
            };
        }

        public RadDiagram Diagram
        {
            get { return (RadDiagram)this.GetValue(DiagramProperty); }
            set { this.SetValue(DiagramProperty, value); }
        }

        public double SettingsPaneViewWidth
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        public double SettingsPaneViewHeight
        {
            get { return this.Height; }
            set { this.Height = value; }
        }

        private static void OnDiagramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (SettingsPane)d;
            if (e.OldValue != null)
            {
                ((RadDiagram)e.OldValue).AdditionalContentActivated -= pane.OnActivated;
            }

            if (e.NewValue != null)
            {
                ((RadDiagram)e.NewValue).AdditionalContentActivated += pane.OnActivated;
            }
        }

        private void OnActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.ShowItem(e.ContextItems.FirstOrDefault());
            }
        }

        private void ShowItem(object item)
        {
            if (item == null || this.Diagram == null)
            {
                return;
            }

            foreach (var editor in Editors(this).OfType<ContentPresenter>())
            {
                editor.Content = null;
                editor.Content = item.GetType().GetProperty(SettingsPaneView.GetEditorPropertyName(editor))?.GetValue(item);
                this.Diagram.RaiseEvent(new RadRoutedEventArgs(SettingsPaneView.RegisterEditorEvent, editor));
            }
        }

        private static System.Collections.Generic.IEnumerable<DependencyObject> Editors(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (!string.IsNullOrEmpty(SettingsPaneView.GetEditorPropertyName(child)))
                {
                    yield return child;
                }

                foreach (var editor in Editors(child))
                {
                    yield return editor;
                }
            }
        }
    }
}
