// Stands in for Telerik UI for WPF's DiagramItemsChangedEventArgs: the items a diagram gained or lost.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Telerik.Windows.Controls.Diagrams
{
    public class DiagramItemsChangedEventArgs : EventArgs
    {
        public DiagramItemsChangedEventArgs(NotifyCollectionChangedAction action, IEnumerable<object> newItems, IEnumerable<object> oldItems)
        {
            this.Action = action;
            this.NewItems = newItems;
            this.OldItems = oldItems;
        }

        public NotifyCollectionChangedAction Action { get; }

        public IEnumerable<object> NewItems { get; }

        public IEnumerable<object> OldItems { get; }
    }
}
