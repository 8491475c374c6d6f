// Stands in for Telerik UI for WPF's ShapeSerializationRoutedEventArgs: a shape saved or rebuilt, with its SerializationInfo.
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams
{
    public class ShapeSerializationRoutedEventArgs : RadRoutedEventArgs
    {
        public ShapeSerializationRoutedEventArgs(IShape shape, SerializationInfo serializationInfo)
        {
            this.Shape = shape;
            this.SerializationInfo = serializationInfo;
        }

        public IShape Shape { get; }

        public SerializationInfo SerializationInfo { get; }
    }
}
