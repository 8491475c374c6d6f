// Stands in for the Blend interactivity library's BehaviorCollection: each behavior added attaches to the owning element.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(this.owner);
        }
    }
}
