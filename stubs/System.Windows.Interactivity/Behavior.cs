// Stand-in for the XAML behaviours library (outside code, not served by any registry):
// a behaviour attached to one element, and the event trigger the store dialogs name.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element the behaviour is attached to; the XAML host attaches it.</summary>
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public class EventTrigger : DependencyObject
    {
    }
}
