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
    /// a message indicating to the user that the service is facing an error that
    /// prevents it from functioning, with a link to retry.
    /// This node should be displayed in any situation where no extensions can be displayed as a result of a critical
    /// error.
    /// </summary>
    internal class UnavailableTreeNode : AsyncTreeNode, IVsMessagePaneConsumer
    {
        private string errorMessage;
        private Action reloadAction;
        private IVsMessagePane messagePane;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnavailableTreeNode"/> class with a parent node, an error message, and action to reload.
        /// </summary>
        /// <param name="parent">Parent node.</param>
        /// <param name="errorMessage">Custom error message to be displayed.</param>
        /// <param name="reloadAction">Action to invoke when asking the user if they would like to reload after reconnecting.</param>
        public UnavailableTreeNode(IVsExtensionsTreeNode parent, string errorMessage, Action reloadAction) :
            base(parent, Strings.UnavailableTreeNode.Name)
        {
            // Shown as given on every completed load; any null or empty handling is left to the
            // message pane.
            this.errorMessage = errorMessage;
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
        /// Sets the message pane for the <see cref="UnavailableTreeNode"/>.
        /// </summary>
        /// <param name="messagePane">The message pane.</param>
        public void SetMessagePane(IVsMessagePane messagePane)
        {
            this.MessagePane = messagePane;
        }

        /// <summary>
        /// Always empty, so no extensions appear beneath the error message and retrying adds
        /// nothing.
        /// </summary>
        protected override ICollection<VsExtensionViewModel> GetExtensionsPage(int pageNumber)
        {
            // No need to clear extensions
            // Page count is not updated
            return new List<VsExtensionViewModel>();
        }

        protected override void LoadPageCompleted()
        {
            // Unlike the offline node, the message text comes from the caller, so each failure can
            // explain its cause. MessagePane must be set beforehand.
            base.LoadPageCompleted();

            // Display html message with link for refresh
            this.MessagePane.SetMessageThreadSafe(this.errorMessage,
                                                  Strings.UnavailableTreeNode.Retry,
                                                  OnLinkClicked);

            this.UIThread.Invoke(() => this.MessagePane.Show());
        }

        protected override int GetTotalPages()
        {
            // Zero pages so the pager shows no navigation alongside the error.
            return 0;
        }

        private void OnLinkClicked(object sender, RoutedEventArgs args)
        {
            // Retry hands control back to the owner; this node never reloads itself.
            this.reloadAction.Invoke();
        }
    }
}
