// A text box for filtering lists: it raises Search whenever the text changes, and Escape clears it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Teltarex.VsIde.AvrStudio.Utils.Controls
{
    public class SearchTextBox : TextBox
    {
        /// <summary>
        /// Search bubbles, so a parent element can handle it once for every search box inside it.
        /// </summary>
        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent("Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Raised after the base handler on every text change, including the clear done by
            // Escape, so an emptied box also raises Search and a filter can reset.
            RaiseEvent(new RoutedEventArgs(SearchEvent));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape is consumed only when there is text to clear; on an empty box the key goes to
            // the base handler and keeps routing to parents.
            if (e.Key == Key.Escape && !string.IsNullOrEmpty(Text))
            {
                Text = string.Empty;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
