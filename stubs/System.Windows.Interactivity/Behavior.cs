// Stand-in for the XAML behaviours library (outside code, not served by any registry):
// a behaviour attached to one element, and the event trigger the store dialogs name.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public class EventTrigger : DependencyObject
    {
        public string EventName { get; set; }
    }
}
