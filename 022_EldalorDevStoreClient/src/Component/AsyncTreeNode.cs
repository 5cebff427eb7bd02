namespace Eldalor.DevStore.Client.Component
{
    using Clide;
    using Microsoft.VisualStudio.ExtensionsExplorer;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    internal abstract partial class AsyncTreeNode : IVsExtensionsTreeNode, IVsProgressPaneConsumer, IVsPageDataSource, INotifyPropertyChanged
    {
        /// <summary>
        /// Page size shared with subclasses; this class never reads it, so paging math lives in the
        /// overrides of GetTotalPages and GetExtensionsPage.
        /// </summary>
        protected const int ItemsPerPage = 15;
        private static readonly ITraceSource tracer = Tracer.GetSourceFor<AsyncTreeNode>();
        private IList<IVsExtension> extensions;
        private IList<IVsExtensionsTreeNode> nodes;
        private IVsProgressPane progressPane;
        private CancellationTokenSource cancelToken;
        /// <summary>
        /// Starts at 1 so a node that has never loaded still reports one page rather than zero.
        /// </summary>
        private int totalPages = 1;
        private int currentPage = 1;
        private bool isLoaded = false;
        private bool isProgressActive;
        private IUIThread uiThread;
        private IMessageBoxService userMessages;
        private string name;
        private IVsExtensionsTreeNode parent;
        private bool isExpanded;
        private bool isSelected;

        protected AsyncTreeNode(IVsExtensionsTreeNode parent, string name)
        {
            this.Parent = parent;
            this.Name = name;
        }

        /// <summary>
        /// Raised on the UI thread from LoadPageStarted, before the page count and page items are
        /// fetched.
        /// </summary>
        public virtual event EventHandler LoadStarted;

        public virtual event EventHandler LoadCompleted;

        /// <summary>
        /// Initialized with an empty handler so raising the event never needs a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, args) => { };

        protected virtual bool IsProgressActive
        {
            get => this.isProgressActive;

            private set
            {
                // Only a real change raises PropertyChanged, so repeated assignments do not
                // trigger rebinding.
                if (!object.Equals(this.isProgressActive, value))
                {
                    this.isProgressActive = value;
                    OnPropertyChanged(nameof(IsProgressActive));
                }
            }
        }

        public virtual IUIThread UIThread
        {
            get => this.uiThread;

            private set
            {
                if (!object.Equals(this.uiThread, value))
                {
                    this.uiThread = value;
                    OnPropertyChanged(nameof(UIThread));
                }
            }
        }

        public virtual IMessageBoxService UserMessages
        {
            get => this.userMessages;

            private set
            {
                if (!object.Equals(this.userMessages, value))
                {
                    this.userMessages = value;
                    OnPropertyChanged(nameof(UserMessages));
                }
            }
        }

        public string Name
        {
            get => this.name;

            protected set
            {
                if (!string.Equals(this.name, value))
                {
                    this.name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public IVsExtensionsTreeNode Parent
        {
            get => this.parent;

            private set
            {
                if (!object.Equals(this.parent, value))
                {
                    this.parent = value;
                    OnPropertyChanged(nameof(Parent));
                }
            }
        }

        public bool IsExpanded
        {
            get => this.isExpanded;
            set
            {
                if (!object.Equals(this.isExpanded, value))
                {
                    this.isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (!object.Equals(this.isSelected, value))
                {
                    this.isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsSearchResultsNode
        {
            get { return false; }
        }

        public virtual IList<IVsExtension> Extensions
        {
            // The first read creates the collection and starts loading page 1. Later reads reload
            // the current page only if no load has finished and none is running.
            get
            {
                // Lazy loading
                if (this.extensions == null)
                {
                    this.extensions = new ObservableCollection<IVsExtension>();
                    this.LoadPage(1);
                }
                else if (!this.isLoaded && !this.IsProgressActive)
                {
                    // Reached when a previous read created the collection but no load has
                    // completed yet, for example while a pane is still showing progress.
                    this.LoadPage(this.CurrentPage);
                }
                return this.extensions;
            }
        }

        public IList<IVsExtensionsTreeNode> Nodes
        {
            get
            {
                // Lazy loading
                if (this.nodes == null)
                {
                    this.nodes = new ObservableCollection<IVsExtensionsTreeNode>();
                    // Children load on a separate thread so the first read returns the empty
                    // collection at once; LoadNodes must marshal any changes to the bound
                    // collection onto the UI thread.
                    new Thread(this.LoadNodes).Start();
                }
                return this.nodes;
            }
        }

        public void SetProgressPane(IVsProgressPane progressPane)
        {
            this.progressPane = progressPane;
        }

        public int CurrentPage
        {
            get => this.currentPage;
            // Any change raises PageDataChanged first, then the property notifications the
            // Extensions Explorer listens for, including the explicit interface name.
            private set
            {
                if (!object.Equals(this.currentPage, value))
                {
                    this.currentPage = value;
                    // HACK The framework wants to know about changes to related properties, like the default page.
                    this.PageDataChanged(this, EventArgs.Empty);
                    this.OnPropertyChanged(nameof(CurrentPage));
                    // HACK The framework wants to know about IList<IVsExtension> for some reason.
                    this.OnPropertyChanged(nameof(Extensions));
                    // Uses the fully qualified name because the non-generic Extensions is
                    // implemented explicitly, and bindings watch that name separately.
                    this.OnPropertyChanged("Microsoft.VisualStudio.ExtensionsExplorer.IVsExtensionsTreeNode.Extensions");
                }
            }
        }

        public event EventHandler<EventArgs> PageDataChanged = (s, e) => { };

        public int TotalPages
        {
            get => this.totalPages;
            private set
            {
                if (!object.Equals(this.totalPages, value))
                {
                    // Only a real change raises PageDataChanged. TotalPages itself is notified
                    // whenever the outer check passes.
                    if (this.totalPages != value)
                    {
                        this.totalPages = value;
                        // HACK The framework wants to know about changes to related properties, like the default page.
                        this.PageDataChanged(this, EventArgs.Empty);
                    }
                    this.OnPropertyChanged(nameof(TotalPages));
                }
            }
        }

        /// <summary>
        /// Runs off the UI thread. Each step that touches bound state goes through UIThread.Invoke,
        /// while the page fetch stays on the calling thread.
        /// </summary>
        private void LoadPageAsync(int pageNumber)
        {
            // Stays at 1 if GetTotalPages throws, though the finally block below does not use it.
            var pages = 1;
            try
            {
                this.UIThread.Invoke(() => this.LoadPageStarted());
                pages = GetTotalPages();
                var extensions = GetExtensionsPage(pageNumber);
                // Add all the results to this node and select the first result
                UIThread.Invoke(() =>
                {
                    // The page takes the place of the items shown. An empty page leaves no item
                    // selected.
                    this.extensions.Clear();
                    this.extensions.AddRange(extensions);

                    var firstItem = this.extensions.FirstOrDefault();
                    if (firstItem != null)
                    {
                        firstItem.IsSelected = true;
                    }

                    // TotalPages is set before CurrentPage, so PageDataChanged from the page
                    // change sees the new total.
                    this.TotalPages = pages;
                    this.CurrentPage = pageNumber;
                });
            }
            finally
            {
                // Always runs, even when a fetch throws. It marks the node loaded, so the
                // Extensions getter does not retry automatically after a failure.
                this.UIThread.Invoke(() =>
                {
                    this.CloseProgress();
                    this.IsProgressActive = false;
                    this.isLoaded = true;
                    this.LoadPageCompleted();
                });
            }
        }

        /// <summary>
        /// Populate the Children collection
        /// </summary>
        protected virtual void LoadNodes()
        {
        }

        /// <summary>
        /// For subclasses to override.
        /// </summary>
        /// <returns>The total pages the client can page through.</returns>
        protected abstract int GetTotalPages();

        /// <summary>
        /// For subclasses to override.
        /// </summary>
        /// <returns>The extensions in the requested page.</returns>
        /// <param name="pageNumber">The page number of results to return.</param>
        protected abstract ICollection<VsExtensionViewModel> GetExtensionsPage(int pageNumber);

        /// <summary>
        /// Shows the progress message in the progress panel.
        /// </summary>
        /// <param name="message">The message to display.</param>
        /// <param name="progress">The progress amount (0.0 - 1.0) value. Skipping 
        /// the progress completely shows an indeterminate progress bar.</param>
        protected virtual void ShowProgress(string message = null, double? progress = null)
        {
            this.UIThread.Invoke(() =>
            {
                // Progress is applied only when a pane has been attached and Show reports success.
                if (this.progressPane != null && this.progressPane.Show(null, false))
                {
                    if (message != null) this.progressPane.SetMessageThreadSafe(message);

                    // A null progress switches the bar to indeterminate instead of setting a
                    // value.
                    if (progress.HasValue)
                        this.progressPane.SetProgressThreadSafe(progress.Value);
                    else
                        this.progressPane.IsIndeterminate = true;
                }
            });
        }

        /// <summary>
        /// Close the progress pane in response to forced reload or new action
        /// count changes
        /// </summary>
        protected virtual void CloseProgress()
        {
            this.UIThread.Invoke(() =>
            {
                if (this.progressPane != null)
                {
                    this.progressPane.Close();
                }
            });
        }

        /// <summary>
        /// Cancel the current LoadExtensions task, if there is one.
        /// </summary>
        protected virtual void CancelCurrentExtensionQuery()
        {
            // Throws if no token source has been assigned. This class never creates one.
            cancelToken.Cancel();
            this.extensions.Clear();
        }

        IList IVsExtensionsTreeNode.Extensions
        {
            // Same lazy-load rules as the generic Extensions property; both share one collection,
            // so loading is triggered once for either view.
            get
            {
                // Lazy loading
                if (this.extensions == null)
                {
                    this.extensions = new ObservableCollection<IVsExtension>();
                    this.LoadPage(1);
                }
                else if (!this.isLoaded && !this.IsProgressActive)
                {
                    this.LoadPage(this.CurrentPage);
                }
                return (IList)this.extensions;
            }
        }

        /// <summary>Called when an async page load has completed successfully.</summary>
        /// <remarks>This method can be overridden to hook additional logic for when the load completes.</remarks>
        protected virtual void LoadPageCompleted()
        {
            // Copies the delegate to a local so an unsubscribe on another thread cannot null it
            // between the check and the call.
            var completed = this.LoadCompleted;
            if (completed != null)
            {
                completed(this, new EventArgs());
            }
        }

        /// <summary>Called when an async page load has started.</summary>
        /// <remarks>This method can be overridden to hook additional logic for when the load starts.</remarks>
        protected virtual void LoadPageStarted()
        {
            var started = this.LoadStarted;
            if (started != null)
            {
                started(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event for the given property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Takes a local copy first; the field is initialized non-null, but a subclass or
            // unsubscribe could change that.
            var changed = this.PropertyChanged;
            if (changed != null)
                changed(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
