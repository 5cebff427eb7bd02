/*
 * Builds a fixed-width panel with a status text above a progress bar. Callers update it only
 * through the two setters, which write straight to those controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Project.Management.UI
{
    /// <summary>
    /// A status line over a progress bar.
    /// </summary>
    public class ProgressControl : UserControl
    {
        private readonly TextBlock _status = new TextBlock();
        /// <summary>
        /// The top margin of 8 leaves a gap between the bar and the status text above it.
        /// </summary>
        private readonly ProgressBar _progress = new ProgressBar { Height = 16, Margin = new Thickness(0, 8, 0, 0) };

        public ProgressControl()
        {
            var panel = new StackPanel { Margin = new Thickness(12), Width = 320 };
            panel.Children.Add(_status);
            panel.Children.Add(_progress);
            Content = panel;
        }

        public void SetStatusMessage(string message)
        {
            _status.Text = message;
        }

        public void SetProgressStatusIndeterminate(bool indeterminate)
        {
            // True shows a moving bar with no value. Nothing here sets a value.
            _progress.IsIndeterminate = indeterminate;
        }
    }
}
