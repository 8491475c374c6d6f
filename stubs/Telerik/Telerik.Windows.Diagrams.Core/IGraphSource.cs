// Stands in for Telerik UI for WPF's IGraphSource: the data a diagram is bound to.
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IGraphSource
    {
        IEnumerable Items { get; }

        IEnumerable<ILink> Links { get; }
    }
}
