// Stands in for Telerik UI for WPF's RadDiagramItem: the base of a diagram's shapes and connections,
// placed on the diagram's canvas by its Position.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public abstract class RadDiagramItem : ContentControl, IDiagramItem
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Point), typeof(RadDiagramItem), new PropertyMetadata(new Point(), OnPositionChanged));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(RadDiagramItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(RadDiagramItem), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(RadDiagramItem), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        internal string Id { get; } = Guid.NewGuid().ToString("N");

        internal RadDiagram Diagram { get; set; }

        public Point Position
        {
            get { return (Point)this.GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
        }

        public double X
        {
            get { return this.Position.X; }
            set { this.Position = new Point(value, this.Position.Y); }
        }

        public double Y
        {
            get { return this.Position.Y; }
            set { this.Position = new Point(this.Position.X, value); }
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        public bool AllowCopy { get; set; } = true;

        public bool AllowCut { get; set; } = true;

        public bool AllowPaste { get; set; } = true;

        public bool AllowDelete { get; set; } = true;

        public bool IsEditable { get; set; } = true;

        /// <summary>
        /// Saves only the type name, Id and Position, and Deserialize restores only Position, while
        /// Telerik's items also save properties such as Content, Stroke and StrokeThickness.
        /// </summary>
        public virtual SerializationInfo Serialize()
        {
            var info = new SerializationInfo(this.GetType().Name);
            info["Id"] = this.Id;
            info["Position"] = this.Position.ToString(CultureInfo.InvariantCulture);
            return info;
        }

        public virtual void Deserialize(SerializationInfo info)
        {
            this.Position = Point.Parse((string)info["Position"]);
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadDiagramItem)d;
            Canvas.SetLeft(item, item.Position.X);
            Canvas.SetTop(item, item.Position.Y);
            item.Diagram?.InvalidateConnections();
        }
    }
}
