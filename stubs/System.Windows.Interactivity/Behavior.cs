// Stand-in for the System.Windows.Interactivity library, which no registry serves: written from the
// calls in this repository.
namespace System.Windows.Interactivity
{
    /// <summary>Hooks into the element it is attached to; the subclass subscribes in OnAttached and unsubscribes in OnDetaching.</summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
