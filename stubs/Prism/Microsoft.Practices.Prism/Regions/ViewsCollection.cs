// Stand-in for Prism 4's ViewsCollection, written for this project; members as the project calls them.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// The list behind IRegion.Views and IRegion.ActiveViews. Only the owning region changes it;
    /// change notifications (with indexes) let an ItemsControl use it as ItemsSource.
    /// </summary>
    public sealed class ViewsCollection : IViewsCollection
    {
        private readonly ObservableCollection<object> items = new ObservableCollection<object>();

        internal ViewsCollection()
        {
            items.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal int Count => items.Count;

        internal object this[int index] => items[index];

        public bool Contains(object value) => items.Contains(value);

        internal void Insert(int index, object view) => items.Insert(index, view);

        internal void Remove(object view) => items.Remove(view);

        /// <summary>Enumerates a copy, so the region may change while a caller loops over it.</summary>
        public IEnumerator<object> GetEnumerator() => items.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
