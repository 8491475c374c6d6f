// Stands in for the Blend interactivity library's Behavior: attaches to one element (AssociatedObject).
namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = dependencyObject;
            this.OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }
}
