// Stands in for Telerik UI for WPF's AdditionalContentActivatedEventArgs: the items whose additional content (settings pane) opens.
using System.Collections.Generic;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams
{
    public class AdditionalContentActivatedEventArgs : RadRoutedEventArgs
    {
        public AdditionalContentActivatedEventArgs(IEnumerable<IDiagramItem> contextItems)
        {
            this.ContextItems = contextItems;
        }

        public IEnumerable<IDiagramItem> ContextItems { get; }
    }
}
