/*
 * Dashboard dialog window that implements the Clide dialog interface by running each member on the
 * window's dispatcher, so the dialog factory and the view model can drive it from other threads.
 * It is created and disposed by the dashboard command. Its Dispose disposes a disposable data
 * context and clears it. Image_Click opens the clicked element's context menu over the window.
 */
using System;
using System.Windows;

namespace Eldalor.DevStore.Client
{
    public partial class TeltarexDashboardDialog : Microsoft.VisualStudio.PlatformUI.DialogWindow, Clide.IDialogWindow, IDisposable
    {
        public TeltarexDashboardDialog()
        {
            var types = new Type[] { typeof(Microsoft.Expression.Interactivity.Core.CallMethodAction), typeof(System.Windows.Interactivity.EventTrigger), typeof(System.Windows.Controls.Rating) };

            InitializeComponent();
        }

        object Clide.IDialogWindow.DataContext
        {
            get { return DataContext; }
            set { Dispatcher.Invoke(() => DataContext = value); }
        }

        bool? Clide.IDialogWindow.DialogResult
        {
            get { return DialogResult; }
            // Setting DialogResult on a window shown modally also closes it in WPF.
            set { Dispatcher.Invoke(() => DialogResult = value); }
        }

        bool? Clide.IDialogWindow.ShowDialog()
        {
            // Invoke blocks the caller until the modal dialog closes and then returns its result.
            return Dispatcher.Invoke(() => ShowDialog());
        }

        void Clide.IDialogWindow.Close()
        {
            Dispatcher.Invoke(() => Close());
        }

        private void Image_Click(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.ContextMenu.PlacementTarget = this;
            // The context menu is placed relative to the window and opened directly on click,
            // rather than waiting for a right click.
            element.ContextMenu.IsOpen = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                var disposable = DataContext as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                    // The context is cleared only after being disposed; a non-disposable context
                    // stays attached.
                    DataContext = null;
                }
            }
        }
    }
}
