// Stands in for Telerik UI for WPF's RadDiagram: a plain WPF ItemsControl whose items (shapes and connections)
// sit on a canvas at their Position. It keeps its shapes and connections, raises ItemsChanged as they change,
// copies (items whose AllowCopy is set), pastes and accepts toolbox drops through SerializationService (raising ShapeSerialized and
// ShapeDeserialized), and lets the user select and move shapes, draw a link by dragging from one connector to
// another (ConnectionManipulationCompleted, Handled refuses the link; a click in a text box inside a shape goes to
// the text box), delete the selection, open a shape's
// additional content (double click; it shares the diagram's DataContext) and zoom with the wheel (PreviewZoom, Handled cancels). No routing.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Primitives;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public class RadDiagram : ItemsControl, IGraph, IContainerGenerator
    {
        private const double ConnectorReach = 8;
        private readonly ScaleTransform zoom = new ScaleTransform();
        private readonly TranslateTransform pan = new TranslateTransform();
        private readonly Popup additionalContentPopup = new Popup { StaysOpen = false, Placement = PlacementMode.MousePoint };
        private List<object> items = new List<object>();
        private Panel host;
        private IConnector dragConnector;
        private RadDiagramShapeBase dragShape;
        private Vector dragOffset;

        static RadDiagram()
        {
            CommandManager.RegisterClassCommandBinding(typeof(RadDiagram), new CommandBinding(
                DiagramCommands.Delete,
                (s, e) => ((RadDiagram)s).OnDeleteCommandExecutedOverride(s, e),
                (s, e) => ((RadDiagram)s).OnCanExecuteDeleteCommandOverride(s, e)));
        }

        public RadDiagram()
        {
            var panel = new FrameworkElementFactory(typeof(Canvas));
            panel.SetValue(RenderTransformProperty, new TransformGroup { Children = { this.zoom, this.pan } });
            panel.AddHandler(LoadedEvent, new RoutedEventHandler((s, e) => this.host = (Panel)s));
            this.ItemsPanel = new ItemsPanelTemplate(panel);
            this.Background = Brushes.White;
            this.ClipToBounds = true;
            this.AllowDrop = true;
            this.Focusable = true;
            this.AddLogicalChild(this.additionalContentPopup);
        }

        public event EventHandler<DiagramItemsChangedEventArgs> ItemsChanged;

        public event EventHandler<ShapeSerializationRoutedEventArgs> ShapeSerialized;

        public event EventHandler<ShapeSerializationRoutedEventArgs> ShapeDeserialized;

        public event EventHandler<ManipulationRoutedEventArgs> ConnectionManipulationCompleted;

        public event EventHandler<AdditionalContentActivatedEventArgs> PreviewAdditionalContentActivated;

        public event EventHandler<AdditionalContentActivatedEventArgs> AdditionalContentActivated;

        public event EventHandler<DiagramZoomEventArgs> PreviewZoom;

        public ShapeCollection Shapes
        {
            get { return new ShapeCollection(this.Items.OfType<IShape>().ToList()); }
        }

        public ConnectionCollection Connections
        {
            get { return new ConnectionCollection(this.Items.OfType<IConnection>().ToList()); }
        }

        public IEnumerable<object> SelectedItems
        {
            get { return this.Items.OfType<IDiagramItem>().Where(i => i.IsSelected).Cast<object>().ToList(); }
        }

        public object SelectedItem
        {
            get { return this.SelectedItems.FirstOrDefault(); }
            set { this.Items.OfType<IDiagramItem>().ToList().ForEach(i => i.IsSelected = i == value); }
        }

        /// <summary>
        /// Only Paste uses these, as the offset of pasted shapes; dragging a shape never snaps to
        /// them, whereas Telerik's RadDiagram snaps moved shapes to this grid when snapping is on.
        /// </summary>
        public int SnapX { get; set; } = 20;

        public int SnapY { get; set; } = 20;

        public IUndoRedoService UndoRedoService { get; } = new UndoRedoService();

        public IRoutingService RoutingService { get; } = new RoutingService();

        public IContainerGenerator ContainerGenerator
        {
            get { return this; }
        }

        /// <summary>
        /// This has no setter and is never assigned, so it is always null; in Telerik's RadDiagram
        /// GraphSource can be set to fill the diagram from a view model's graph source.
        /// </summary>
        public IGraphSource GraphSource { get; }

        /// <summary>
        /// useUndoRedo is ignored here and nothing is recorded in UndoRedoService, so an undo
        /// cannot reverse this, while in Telerik's RadDiagram a true value records the change for
        /// undo; the same holds for AddConnection and RemoveConnection.
        /// </summary>
        public IShape AddShape(object shape, Point? position = null, bool useUndoRedo = true)
        {
            var item = (IShape)shape;
            if (position.HasValue)
            {
                item.Position = position.Value;
            }

            this.Items.Add(item);
            return item;
        }

        public IConnection AddConnection(IConnection connection, bool useUndoRedo = true)
        {
            this.Items.Add(connection);
            return connection;
        }

        public IConnection AddConnection(IShape source, IShape target, string sourceConnectorName, string targetConnectorName, bool useUndoRedo = true)
        {
            var connection = new RadDiagramConnection();
            connection.Attach(source.Connectors[sourceConnectorName], target.Connectors[targetConnectorName]);
            return this.AddConnection(connection, useUndoRedo);
        }

        public void RemoveConnection(IConnection connection, bool useUndoRedo = true)
        {
            this.Items.Remove(connection);
        }

        public IEnumerable<IConnection> GetConnectionsForShape(IShape shape)
        {
            return this.Connections.Where(c => c.Source == shape || c.Target == shape);
        }

        public void Clear()
        {
            this.Items.Clear();
        }

        public void SendToBack(IEnumerable<IDiagramItem> items, bool isUndoable = true)
        {
            var back = this.Items.OfType<UIElement>().Select(Panel.GetZIndex).DefaultIfEmpty(0).Min() - 1;
            items.OfType<UIElement>().ToList().ForEach(i => Panel.SetZIndex(i, back));
        }

        public void Scroll(double horizontalOffset, double verticalOffset)
        {
            this.pan.X += horizontalOffset;
            this.pan.Y += verticalOffset;
        }

        public void Copy()
        {
            var selected = this.SelectedItems.OfType<IShape>().Where(s => ((RadDiagramItem)s).AllowCopy).ToList();
            var links = this.Connections.Where(c => selected.Contains(c.Source) && selected.Contains(c.Target));
            var info = SerializationService.Default.SerializeItems(selected.Concat<IDiagramItem>(links), (item, itemInfo) =>
            {
                if (item is IShape)
                {
                    this.ShapeSerialized?.Invoke(this, new ShapeSerializationRoutedEventArgs((IShape)item, itemInfo));
                }
            });
            Clipboard.SetText(info.ToString());
        }

        public void Paste()
        {
            XElement root;
            try
            {
                root = XElement.Parse(Clipboard.GetText());
            }
            catch (System.Xml.XmlException)
            {
                return;
            }

            this.SelectedItem = null;
            this.AddDeserialized(root, new Vector(this.SnapX, this.SnapY));
        }

        IDiagramItem IContainerGenerator.ContainerFromItem(object item)
        {
            return item as IDiagramItem;
        }

        object IContainerGenerator.ItemFromContainer(IDiagramItem container)
        {
            return container;
        }

        internal void InvalidateConnections()
        {
            this.Items.OfType<RadDiagramConnection>().ToList().ForEach(c => c.InvalidateVisual());
        }

        protected virtual bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            return item is IConnection;
        }

        protected virtual IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection();
        }

        protected virtual void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.SelectedItems.Any();
        }

        protected virtual void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            var selected = this.SelectedItems.OfType<RadDiagramItem>().Where(i => i.AllowDelete).ToList();
            var links = selected.OfType<IShape>().SelectMany(this.GetConnectionsForShape);
            foreach (var item in links.Cast<object>().Concat(selected).Distinct().ToList())
            {
                this.Items.Remove(item);
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var old = this.items;
            this.items = this.Items.Cast<object>().ToList();
            var added = this.items.Except(old).ToList();
            var removed = old.Except(this.items).ToList();
            added.OfType<RadDiagramItem>().ToList().ForEach(i => i.Diagram = this);
            removed.OfType<RadDiagramItem>().ToList().ForEach(i => i.Diagram = null);
            this.ItemsChanged?.Invoke(this, new DiagramItemsChangedEventArgs(e.Action, added, removed));
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var drop = e.Data.GetData(typeof(DiagramDropInfo)) as DiagramDropInfo;
            if (drop != null && this.host != null)
            {
                var point = e.GetPosition(this.host);
                this.AddDeserialized(XElement.Parse(drop.Info), new Vector(point.X, point.Y), true);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (this.host == null)
            {
                return;
            }

            this.Focus();
            var point = e.GetPosition(this.host);
            this.dragConnector = this.ConnectorAt(point, null);
            var shape = this.Items.OfType<RadDiagramShapeBase>().LastOrDefault(s => new Rect(s.Position, s.Extent).Contains(point));
            if (this.dragConnector == null && shape != null)
            {
                if (!shape.IsSelected && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    this.SelectedItem = null;
                }

                shape.IsSelected = true;
                for (var d = e.OriginalSource as DependencyObject; d is Visual && d != shape; d = VisualTreeHelper.GetParent(d))
                {
                    if (d is TextBoxBase)
                    {
                        return; // a text box inside the shape (a comment's text) takes the click
                    }
                }

                // A double click here opens the additional content; in Telerik's RadDiagram a
                // double click starts editing the shape's text, and the settings pane opens from a
                // button shown beside the selected item.
                if (e.ClickCount == 2)
                {
                    e.Handled = true;
                    this.Dispatcher.BeginInvoke(new Action(() => this.ActivateAdditionalContent(shape)));
                    return;
                }

                this.dragShape = shape;
                this.dragOffset = point - shape.Position;
            }
            else if (this.dragConnector == null)
            {
                var link = this.Items.OfType<RadDiagramConnection>().FirstOrDefault(c => c.IsMouseOver);
                this.SelectedItem = link;
            }

            if (this.dragConnector != null || this.dragShape != null)
            {
                this.CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.dragShape != null && this.host != null)
            {
                this.dragShape.Position = e.GetPosition(this.host) - this.dragOffset;
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (this.dragConnector != null && this.host != null)
            {
                var target = this.ConnectorAt(e.GetPosition(this.host), this.dragConnector.Shape);
                // If the button is released away from every connector of another shape, no link is
                // made; Telerik's RadDiagram keeps such a connection with a loose end.
                if (target != null)
                {
                    this.DrawConnection(this.dragConnector, target);
                }
            }

            this.dragConnector = null;
            this.dragShape = null;
            this.ReleaseMouseCapture();
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            var args = new DiagramZoomEventArgs();
            this.PreviewZoom?.Invoke(this, args);
            if (!args.Handled)
            {
                // Each wheel notch multiplies the scale by 1.1 or divides it by 1.1, about the
                // canvas origin and with no bounds; Telerik's RadDiagram keeps its zoom between a
                // minimum and a maximum value.
                this.zoom.ScaleX = this.zoom.ScaleY = this.zoom.ScaleX * (e.Delta > 0 ? 1.1 : 1 / 1.1);
                e.Handled = true;
            }
        }

        private IConnector ConnectorAt(Point point, IShape except)
        {
            return this.Items.OfType<RadDiagramShapeBase>().Where(s => s != except)
                .SelectMany(s => s.Connectors.Select(c => new { c, at = s.ConnectorPoint(c) }))
                .Where(x => (x.at - point).Length <= ConnectorReach)
                .OrderBy(x => (x.at - point).Length)
                .Select(x => x.c)
                .FirstOrDefault();
        }

        private void DrawConnection(IConnector source, IConnector target)
        {
            var connection = this.GetConnectionContainerForItemOverride(null);
            connection.Attach(source);
            connection.ManipulationPoints.Add(((RadDiagramShapeBase)source.Shape).ConnectorPoint(source));
            connection.ManipulationPoints.Add(((RadDiagramShapeBase)target.Shape).ConnectorPoint(target));
            var args = new ManipulationRoutedEventArgs(connection, target, ManipulationStatus.Attaching);
            this.ConnectionManipulationCompleted?.Invoke(this, args);
            if (!args.Handled)
            {
                connection.Attach(null, target);
                this.AddConnection(connection);
            }
        }

        private void ActivateAdditionalContent(IDiagramItem item)
        {
            var args = new AdditionalContentActivatedEventArgs(new[] { item });
            this.PreviewAdditionalContentActivated?.Invoke(this, args);
            var content = ItemInformationAdorner.GetAdditionalContent(this) as UIElement;
            if (args.Handled || content == null)
            {
                return;
            }

            this.additionalContentPopup.PlacementTarget = this;
            this.additionalContentPopup.Child = content;
            this.additionalContentPopup.IsOpen = true;
            this.AdditionalContentActivated?.Invoke(this, args);
        }

        private void AddDeserialized(XElement root, Vector offset, bool toPoint = false)
        {
            var pasted = SerializationService.Default.DeserializeItems(root, true);
            var shapes = pasted.Where(p => p.Key is IShape).ToList();
            if (toPoint && shapes.Any())
            {
                offset -= (Vector)shapes[0].Key.Position;
            }

            foreach (var shape in shapes)
            {
                shape.Key.Position += offset;
                this.ShapeDeserialized?.Invoke(this, new ShapeSerializationRoutedEventArgs((IShape)shape.Key, shape.Value));
            }

            foreach (var item in pasted)
            {
                this.Items.Add(item.Key);
                item.Key.IsSelected = true;
            }
        }
    }
}
