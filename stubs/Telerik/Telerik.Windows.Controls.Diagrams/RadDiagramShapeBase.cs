// Stands in for Telerik UI for WPF's RadDiagramShapeBase: a shape with its named connectors, each shown as a dot.
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public abstract class RadDiagramShapeBase : RadDiagramItem, IShape
    {
        protected RadDiagramShapeBase()
        {
            this.Connectors.CollectionChanged += (s, e) =>
            {
                foreach (IConnector connector in e.NewItems ?? new IConnector[0])
                {
                    connector.Shape = this;
                }
            };
        }

        public ConnectorCollection Connectors { get; } = new ConnectorCollection();

        public bool IsResizingEnabled { get; set; } = true;

        public bool IsRotationEnabled { get; set; } = true;

        internal Size Extent
        {
            get
            {
                return new Size(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
            }
        }

        internal Point ConnectorPoint(IConnector connector)
        {
            return new Point(this.X + (connector.Offset.X * this.Extent.Width), this.Y + (connector.Offset.Y * this.Extent.Height));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            this.Diagram?.InvalidateConnections();
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Every connector is drawn as a gray dot at all times, while Telerik shows a shape's
            // connectors only on hover or while a connection is drawn.
            foreach (var connector in this.Connectors)
            {
                drawingContext.DrawEllipse(System.Windows.Media.Brushes.Gray, null, (Point)(this.ConnectorPoint(connector) - this.Position), 3, 3);
            }

            // Selection draws only a blue outline with no resize or rotation handles, unlike
            // Telerik's selection adorner.
            if (this.IsSelected)
            {
                drawingContext.DrawRectangle(null, new System.Windows.Media.Pen(System.Windows.Media.Brushes.Blue, 1), new Rect(this.RenderSize));
            }
        }

        public override SerializationInfo Serialize()
        {
            var info = base.Serialize();
            info["Width"] = this.Width.ToString(CultureInfo.InvariantCulture);
            info["Height"] = this.Height.ToString(CultureInfo.InvariantCulture);
            info.Element.Add(this.Connectors.Select(c => new XElement(
                "Connector", new XAttribute("Name", c.Name), new XAttribute("Offset", c.Offset.ToString(CultureInfo.InvariantCulture)))));
            return info;
        }

        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
            this.Width = double.Parse((string)info["Width"], CultureInfo.InvariantCulture);
            this.Height = double.Parse((string)info["Height"], CultureInfo.InvariantCulture);
            this.Connectors.Clear();
            foreach (var element in info.Element.Elements("Connector"))
            {
                this.Connectors.Add(new RadDiagramConnector { Name = (string)element.Attribute("Name"), Offset = Point.Parse((string)element.Attribute("Offset")) });
            }
        }
    }
}
