using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Clide;
using Clide.CommonComposition;
using Microsoft.VisualStudio.PlatformUI;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Provides a standard progress dialog.
    /// </summary>
    [Component]
    public partial class ProgressDialog : DialogWindow, IDialogWindow, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Never set here, so the cancel panel stays collapsed unless supportsCancel is changed.
        /// </summary>
        bool supportsCancel;
        bool isCanceled;

        public ProgressDialog()
        {
            this.InitializeComponent();
            // The dialog is its own binding source, so the XAML binding to CancelPanelVisibility
            // resolves against this instance.
            this.DataContext = this;
        }

        /// <summary>
        /// Raised when the cancel button is clicked.
        /// </summary>
        public virtual event EventHandler Canceled = (sender, args) => { };

        /// <summary>
        /// Flag indicating whether the cancel functionality is present.
        /// </summary>
        public virtual bool SupportsCancel { get => supportsCancel; set => supportsCancel = value; }

        /// <summary>
        /// Flag indicating whether the user canceled the dialog without
        /// completing the long-running operation.
        /// </summary>
        public virtual bool IsCanceled => isCanceled;

        /// <summary>
        /// Maximum value of the progress range.
        /// </summary>
        public virtual double MaximumProgress => progressBar.Maximum;

        /// <summary>
        /// Current progress value.
        /// </summary>
        public virtual double CurrentProgress => progressBar.Value;

        /// <summary>
        /// Displayed message given to user regarding the long-running
        /// operation as a whole.
        /// </summary>
        public virtual string UserMessage { get => userMessage.Text; set => userMessage.Text = value; }

        /// <summary>
        /// Display message about the progress of the long-running operation.
        /// </summary>
        public virtual string ProgressMessage { get => progressMessage.Text; set => progressMessage.Text = value; } 

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing closes the window on its dispatcher, so a using block can be ended from
            // any thread.
            this.Dispatcher.Invoke(() => Finish());
        }

        /// <summary>
        /// Completes the long-running operation.
        /// </summary>
        public virtual void Finish()
        {
            // Closing goes through the dispatcher because callers may be on a worker thread.
            this.Dispatcher.Invoke(() => base.Close());
        }

        /// <summary>
        /// Visibility of the Cancel button.
        /// </summary>
        public virtual Visibility CancelPanelVisibility =>
            supportsCancel ? Visibility.Visible : Visibility.Collapsed;
         
        /// <summary>
        /// Notify a change in the specified property.
        /// </summary>
        private void RaiseChanged<TProperty>(System.Linq.Expressions.Expression<Func<ProgressDialog, TProperty>> property)
        {
            // Raised on the UI thread; PropertyChanged has an empty default handler, so no null
            // check is needed.
            this.Dispatcher.Invoke(() => this.PropertyChanged(this,
                    new PropertyChangedEventArgs(Reflect<ProgressDialog>.GetPropertyName<TProperty>(property))));
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            // The flag is set before Canceled is raised, so handlers that read IsCanceled already
            // see true.
            isCanceled = true;
            this.Canceled(this, EventArgs.Empty);
        }

        object IDialogWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        bool? IDialogWindow.DialogResult
        {
            get { return this.DialogResult; }
            set { this.DialogResult = value; }
        }

        bool? IDialogWindow.ShowDialog()
        {
            // Blocks the calling thread until the dialog closes, because Invoke waits for
            // ShowDialog to return.
            return this.Dispatcher.Invoke(() => base.ShowDialog());
        }

        void IDialogWindow.Close()
        {
            this.Dispatcher.Invoke(() => base.Close());
        }

        public event PropertyChangedEventHandler PropertyChanged = (sender, args) => { };

        /// <summary>
        /// Raises the <see cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Unlike RaiseChanged this raises on the calling thread, so it should be called from
            // the UI thread.
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
