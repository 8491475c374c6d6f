// Stands in for Telerik UI for WPF's ShapeCollection: the shapes of a diagram.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Diagrams.Core
{
    public class ShapeCollection : ReadOnlyCollection<IShape>
    {
        public ShapeCollection(IList<IShape> shapes)
            : base(shapes)
        {
        }
    }
}
