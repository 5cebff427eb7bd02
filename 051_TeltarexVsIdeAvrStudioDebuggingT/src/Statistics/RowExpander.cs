using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics
{
    /// <summary>
    ///     UserDefined Control for row expanding.
    /// </summary>
    public class RowExpander : Control
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowExpander"/> class. 
        /// </summary>
        static RowExpander()
        {
            // Makes WPF look up a default style keyed by this type rather than by Control, so the
            // template comes from that theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
        }
    }
}
