namespace Eldalor.DevStore.Client.Component
{
    using Microsoft.VisualStudio.ExtensionsExplorer;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections.Generic;
    using Eldalor.DevStore.Client.Properties;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// A tree node that extends the <see cref="AsyncTreeNode"/> and displays
    /// a message indicating to the user that the client being offline is preventing any
    /// functionality from succeeding, and that they should go online in order to fix this. The message
    /// also contains a link with the option of reloading the page, in the event that they do arrive back online.
    /// </summary>
    internal class OfflineTreeNode : AsyncTreeNode, IVsMessagePaneConsumer
    {
        /// <summary>
        /// Invoked from the retry link. Construction does not check it for null, so a null action
        /// throws only when the link is clicked.
        /// </summary>
        private Action reloadAction;
        private IVsMessagePane messagePane;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineTreeNode"/> class with a parent node and action to reload.
        /// </summary>
        /// <param name="parent">Parent node.</param>
        /// <param name="reloadAction">Action to invoke when asking the user if they would like to reload after reconnecting.</param>
        public OfflineTreeNode(IVsExtensionsTreeNode parent, Action reloadAction) :
            base(parent, Strings.OfflineTreeNode.Name)
        {
            this.reloadAction = reloadAction;
        }

        public virtual IVsMessagePane MessagePane
        {
            get => this.messagePane;

            private set
            {
                if (!object.Equals(this.messagePane, value))
                {
                    this.messagePane = value;
                    OnPropertyChanged("MessagePane");
                }
            }
        }

        /// <summary>
        /// Sets the message pane for the <see cref="OfflineTreeNode"/>.
        /// </summary>
        /// <param name="messagePane">The message pane that will be set.</param>
        public void SetMessagePane(IVsMessagePane messagePane)
        {
            this.MessagePane = messagePane;
        }

        /// <summary>
        /// Always empty, so the node only exists to show the offline message and never lists
        /// extensions.
        /// </summary>
        protected override ICollection<VsExtensionViewModel> GetExtensionsPage(int pageNumber)
        {
            // No need to clear extensions
            // OffLine mode results does not consider number of pages
            return new List<VsExtensionViewModel>();
        }

        protected override void LoadPageCompleted()
        {
            // Base raises LoadCompleted first, then the message is set. MessagePane must be set
            // before a load completes, or this throws.
            base.LoadPageCompleted();

            // Display html message with link for refresh
            this.MessagePane.SetMessageThreadSafe(Resources.OfflineTreeNode_ErrorMessage,
                                                  Resources.OfflineTreeNode_Retry,
                                                  OnLinkClicked);

            // The message is set thread-safely, but Show is explicitly marshalled to the UI
            // thread.
            this.UIThread.Invoke(() => this.MessagePane.Show());
        }

        protected override int GetTotalPages()
        {
            // Zero pages tells the pager there is nothing to page through.
            return 0;
        }

        private void OnLinkClicked(object sender, RoutedEventArgs args)
        {
            this.reloadAction.Invoke();
        }
    }
}
