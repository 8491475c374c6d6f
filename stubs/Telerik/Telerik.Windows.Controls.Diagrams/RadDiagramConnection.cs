// Stands in for Telerik UI for WPF's RadDiagramConnection: a link from one shape's connector to another's, drawn as a
// straight line (the stand-in does no routing).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public class RadDiagramConnection : RadDiagramItem, IConnection
    {
        public IShape Source { get; set; }

        public IShape Target { get; set; }

        public string SourceConnectorPosition { get; set; } = "Auto";

        public string TargetConnectorPosition { get; set; } = "Auto";

        public IConnector SourceConnectorResult
        {
            // The position string is looked up directly as a connector name, so "Auto" finds only
            // a connector named that way, while Telerik treats Auto as picking the closest
            // connector.
            get { return this.Source?.Connectors[this.SourceConnectorPosition]; }
        }

        public ObservableCollection<Point> ManipulationPoints { get; } = new ObservableCollection<Point>();

        public void Attach(IConnector source = null, IConnector target = null)
        {
            if (source != null)
            {
                this.Source = source.Shape;
                this.SourceConnectorPosition = source.Name;
            }

            if (target != null)
            {
                this.Target = target.Shape;
                this.TargetConnectorPosition = target.Name;
            }

            this.InvalidateVisual();
        }

        public override SerializationInfo Serialize()
        {
            var info = base.Serialize();
            info["Source"] = (this.Source as RadDiagramItem)?.Id;
            info["Target"] = (this.Target as RadDiagramItem)?.Id;
            info["SourceConnectorPosition"] = this.SourceConnectorPosition;
            info["TargetConnectorPosition"] = this.TargetConnectorPosition;
            return info;
        }

        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
            this.SourceConnectorPosition = (string)info["SourceConnectorPosition"];
            this.TargetConnectorPosition = (string)info["TargetConnectorPosition"];
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var source = this.Source as RadDiagramShapeBase;
            var target = this.Target as RadDiagramShapeBase;
            var targetConnector = target?.Connectors[this.TargetConnectorPosition];
            if (source != null && this.SourceConnectorResult != null && targetConnector != null)
            {
                drawingContext.DrawLine(
                    new Pen(this.IsSelected ? Brushes.Blue : this.Stroke, this.StrokeThickness),
                    source.ConnectorPoint(this.SourceConnectorResult),
                    target.ConnectorPoint(targetConnector));
            }
        }
    }
}
