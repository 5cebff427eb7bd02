using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Provides a progress indicator control.
    /// </summary>
    public partial class ProgressIndicator : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty UserMessageProperty =
            DependencyProperty.Register("UserMessage", typeof(string), typeof(ProgressIndicator),
                new PropertyMetadata(OnUserMessageChanged));

        public static readonly DependencyProperty ProgressMessageProperty =
            DependencyProperty.Register("ProgressMessage", typeof(string), typeof(ProgressIndicator));

        public ProgressIndicator()
        {
            this.InitializeComponent();
            // Only LayoutRoot binds to the control itself, so the control's own DataContext is
            // left free for the host.
            this.LayoutRoot.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the cancel button is clicked.
        /// </summary>
        public virtual event EventHandler Canceled;

        bool supportsCancel;
        bool isCanceled;
        bool hidesAutomatically;

        /// <summary>
        /// Flag indicating whether the cancel functionality is present.
        /// </summary>
        public virtual bool SupportsCancel => supportsCancel;

        /// <summary>
        /// Gets a value indicating whether to hide the progress indicator
        /// automatically by collapsing the control when the <see cref="UserMessage"/>
        /// is <see langword="null" />.
        /// </summary>
        public virtual bool HidesAutomatically
        {
            get { return this.hidesAutomatically; }
            set
            {
                // The two checks are equivalent for bool; only a real change raises notifications.
                if (!object.Equals(this.hidesAutomatically, value))
                {
                    if (this.hidesAutomatically != value)
                    {
                        this.hidesAutomatically = value;

                        // Turning auto-hide on applies the current message at once; turning it off
                        // leaves Visibility as it was.
                        if (value)
                            this.Visibility = (this.UserMessage != null) ?
                                Visibility.Visible : Visibility.Collapsed;

                        // Each change raises PropertyChanged twice, once through the dispatcher
                        // and once directly.
                        RaiseChanged(x => x.HidesAutomatically);
                    }
                    OnPropertyChanged("HidesAutomatically");
                }
            }
        }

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
        public virtual string UserMessage => (string)GetValue(UserMessageProperty);

        /// <summary>
        /// Display message about the progress of the long-running operation.
        /// </summary>
        public virtual string ProgressMessage => (string)GetValue(ProgressMessageProperty); 

        private static void OnUserMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var progress = (ProgressIndicator)d;
            // A null message collapses the control only while auto-hide is on; an empty string
            // still shows it.
            if (progress.HidesAutomatically)
                progress.Visibility = e.NewValue != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Notify a change in the specified property.
        /// </summary>
        private void RaiseChanged<TProperty>(System.Linq.Expressions.Expression<Func<ProgressIndicator, TProperty>> property)
        {
            var handler = this.PropertyChanged;
            // The handler is copied before the null check, so a subscriber removed on another
            // thread cannot cause a null call.
            if (handler != null)
                this.Dispatcher.Invoke(() => handler(this,
                        new PropertyChangedEventArgs(Reflect<ProgressIndicator>.GetPropertyName<TProperty>(property))));
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            // IsCanceled becomes true before handlers run and never resets.
            isCanceled = true;
            var handler = this.Canceled;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local for the same reason as in RaiseChanged; it does nothing when there
            // are no subscribers.
            var @event = PropertyChanged;
            if (@event != null)
                @event(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
