// Stand-in for the WPF toolkit's rating control (outside code, not served by any registry): the store
// client names the type to keep the toolkit loaded for its templates.
namespace System.Windows.Controls
{
    public class Rating : Control
    {
    }
}
