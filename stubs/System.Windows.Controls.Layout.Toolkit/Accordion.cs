// Stand-in for the WPF toolkit's accordion (outside code, not served by any registry): a list whose
// items fold out one at a time.
namespace System.Windows.Controls
{
    public class Accordion : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Expander;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Expander();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var expander = (Expander)element;
            if (expander != item)
                expander.Content = item;
            expander.Expanded += OnItemExpanded;
        }

        /// <summary>Folds in the other items when one folds out.</summary>
        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            for (var i = 0; i < Items.Count; i++)
            {
                var other = ItemContainerGenerator.ContainerFromIndex(i) as Expander;
                if (other != null && other != sender)
                    other.IsExpanded = false;
            }
        }
    }
}
