/*
 * Shows store products in the extensions tree one page at a time, 15 per page. The paging base
 * calls GetTotalPages and GetExtensionsPage, and both build a filter string from FilterKind (plus
 * Category for category nodes). That filter goes to the store client as either a count query or a
 * product query, with updates using their own query pair. The page query is sorted by sortData's
 * current descriptor before it is skipped and taken, and each product becomes a
 * MarketEntryViewModel built from this node's services.
 */
namespace Eldalor.DevStore.Client.Component
{
    using Eldalor.DevStore.Domain;
    using Clide;
    using Microsoft.VisualStudio.ExtensionManager;
    using Microsoft.VisualStudio.ExtensionsExplorer;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Eldalor.DevStore.Client.Notifications;
    using System.Net.Http;

    /// <summary>
    /// Represents a tree-view node in the Market.
    /// </summary>
    internal class MarketTreeNode : AsyncTreeNode, IVsSortDataSource
    {
        /// <summary>
        /// Shared sort state: SortSelectionChanged sets its CurrentSortDescriptor, and every page
        /// query reads it.
        /// </summary>
        private IVsSortDataDescriptorSource sortData;
        /// <summary>
        /// Holds the label given at construction, apart from Name, so ShowCount can rebuild Name
        /// without stacking counts.
        /// </summary>
        private string name;

        /// <summary>
        /// Read only when FilterKind is Category, where its Id goes into the filter. It must be set
        /// before counts or pages are requested for such a node.
        /// </summary>
        private Category category;
        private IDevStoreClient devStoreClient;
        private IDevStoreClientHost devStoreClientHost;
        private IAuthenticationService authenticationService;
        private IAuthenticationStatus authenticationStatus;
        private IVsExtensionManager extensionManager;
        private IDialogWindowFactory dialogFactory;
        private IExtensionGalleryUpdatesNotificationProvider notificationProvider;
        private IDevEnv devEnv;
        private MarketFilterKind filterKind;

        public MarketTreeNode(IVsExtensionsTreeNode parent, IVsSortDataDescriptorSource sortData, MarketFilterKind filterKind, string nodeName)
            : base(parent, nodeName)
        {
            this.name = nodeName;

            this.sortData = sortData;
            this.FilterKind = filterKind;
        }

        public virtual Category Category
        {
            get
            {
                return this.category;
            }
            set
            {
                // Raises PropertyChanged only when the value really changes; every property setter
                // below follows the same pattern.
                if (!object.Equals((object)this.category, (object)value))
                {
                    this.category = value;
                    this.OnPropertyChanged("Category");
                }
            }
        }

        public IList<IVsSortDescriptor> GetSortDescriptors()
        {
            return this.sortData.SortDescriptors;
        }

        /// <summary>
        /// Runs a fresh count query on each call. For example, a label "Free" with 42 matching
        /// products becomes "Free (42)", and a count of zero restores the bare label.
        /// </summary>
        public virtual void ShowCount()
        {
            var count = GetExtensionsCount(this.DevStoreClient);
            if (count > 0)
                this.Name = string.Format("{0} ({1})", name, count);
            else
                this.Name = this.name;
        }

        /// <summary>
        /// Accepts only ExpressionSortDescriptor selections and returns false for anything else.
        /// Page 1 is reloaded only when a list is already loaded and no load is in progress, but
        /// true is returned either way.
        /// </summary>
        public bool SortSelectionChanged(IVsSortDescriptor selectedDescriptor)
        {
            var e = selectedDescriptor as ExpressionSortDescriptor;
            if (e != null)
            {
                this.sortData.CurrentSortDescriptor = e;
                if (this.Extensions != null && !this.IsProgressActive)
                    this.LoadPage(1);
                return true;
            }
            else
                return false;
        }

        public virtual IDevStoreClient DevStoreClient
        {
            get
            {
                return this.devStoreClient;
            }
            // No service property is assigned in this class. Their private setters leave them to
            // reflection, as ResolveDependencies does for writable properties that are still null.
            private set
            {
                if (!object.Equals((object)this.devStoreClient, (object)value))
                {
                    this.devStoreClient = value;
                    this.OnPropertyChanged("DevStoreClient");
                }
            }
        }

        public virtual IDevStoreClientHost DevStoreClientHost
        {
            get
            {
                return this.devStoreClientHost;
            }
            private set
            {
                if (!object.Equals((object)this.devStoreClientHost, (object)value))
                {
                    this.devStoreClientHost = value;
                    this.OnPropertyChanged("DevStoreClientHost");
                }
            }
        }

        public virtual IAuthenticationService AuthenticationService
        {
            get
            {
                return this.authenticationService;
            }
            private set
            {
                if (!object.Equals((object)this.authenticationService, (object)value))
                {
                    this.authenticationService = value;
                    this.OnPropertyChanged("AuthenticationService");
                }
            }
        }

        public virtual IAuthenticationStatus AuthenticationStatus
        {
            get
            {
                return this.authenticationStatus;
            }
            private set
            {
                if (!object.Equals((object)this.authenticationStatus, (object)value))
                {
                    this.authenticationStatus = value;
                    this.OnPropertyChanged("AuthenticationStatus");
                }
            }
        }

        /// <summary>
        /// ResolveDependencies looks up a property marked with WithType by the attribute's contract
        /// type rather than by the property type, so this one resolves as SVsExtensionManager.
        /// </summary>
        [WithType(typeof(SVsExtensionManager))]
        public virtual IVsExtensionManager ExtensionManager
        {
            get
            {
                return this.extensionManager;
            }
            private set
            {
                if (!object.Equals((object)this.extensionManager, (object)value))
                {
                    this.extensionManager = value;
                    this.OnPropertyChanged("ExtensionManager");
                }
            }
        }

        public virtual IDialogWindowFactory DialogFactory
        {
            get
            {
                return this.dialogFactory;
            }
            private set
            {
                if (!object.Equals((object)this.dialogFactory, (object)value))
                {
                    this.dialogFactory = value;
                    this.OnPropertyChanged("DialogFactory");
                }
            }
        }

        [WithType(typeof(SExtensionGalleryUpdatesNotificationProvider))]
        public virtual IExtensionGalleryUpdatesNotificationProvider ExtensionGalleryNotificationProvider
        {
            get
            {
                return this.notificationProvider;
            }
            private set
            {
                if (!object.Equals((object)this.notificationProvider, (object)value))
                {
                    this.notificationProvider = value;
                    this.OnPropertyChanged("ExtensionGalleryNotificationProvider");
                }
            }
        }

        public virtual IDevEnv DevEnv
        {
            get
            {
                return this.devEnv;
            }
            private set
            {
                if (!object.Equals((object)this.devEnv, (object)value))
                {
                    this.devEnv = value;
                    this.OnPropertyChanged("DevEnv");
                }
            }
        }

        /// <summary>
        /// Set once by the constructor. It chooses both the filter string and whether the update or
        /// the product queries run.
        /// </summary>
        public virtual MarketFilterKind FilterKind
        {
            get
            {
                return this.filterKind;
            }
            private set
            {
                if (!object.Equals((object)this.filterKind, (object)value))
                {
                    this.filterKind = value;
                    this.OnPropertyChanged("FilterKind");
                }
            }
        }

        /// <summary>
        /// Takes the ceiling of count over the page size of 15: 30 products give 2 pages, 31 give
        /// 3, and 0 give 0. It issues its own count query, separate from the one in ShowCount.
        /// </summary>
        protected override int GetTotalPages()
        {
            var count = GetExtensionsCount(this.DevStoreClient);

            return 
                (count % 15 == 0) 
                    ? (count / 15)
                    : (count / 15) + 1;
        }

        /// <summary>
        /// pageNumber is 1-based: page 1 skips 0 and page 3 skips 30, each taking up to 15. Sorting
        /// happens before Skip and Take, so pages follow the sort order. The executed query is cast
        /// to IHttpEntityQueryResponse&lt;Product&gt; before mapping.
        /// </summary>
        protected override ICollection<VsExtensionViewModel> GetExtensionsPage(int pageNumber)
        {
            var query = (IHttpEntityQueryResponse<Product>)this.GetSortedExtensions(this.DevStoreClient)
                                         .Skip(pageNumber * 15 - 15)
                                         .Take(15)
                                         .Execute();

            return query.Select(x => CreateViewModel(this.DevStoreClient, x)).ToArray();
        }

        /// <summary>
        /// All leaves the filter null, so the unfiltered product query runs. This filter must match
        /// the one in GetExtensionsCount, or the page count and the page contents would disagree.
        /// </summary>
        protected virtual IQueryable<Product > GetExtensions(IDevStoreClient devStoreClient)
        {
            string parameters = null;
            if (this.FilterKind == MarketFilterKind.Free)
                parameters = "kind=\"free\"";
            else if (this.FilterKind == MarketFilterKind.Paid)
                parameters = "kind=\"paid\"";
            else if (this.FilterKind == MarketFilterKind.Category)
                parameters = "category=\"" + this.Category.Id.ToString() + "\"";
            else if (this.FilterKind == MarketFilterKind.Updates)
                parameters = "kind=\"updates\"";

            if (this.FilterKind == MarketFilterKind.Updates)
                return devStoreClient.QueryProductUpdates(parameters);
            else
                return devStoreClient.QueryProducts(parameters);
        }

        protected virtual int GetExtensionsCount(IDevStoreClient devStoreClient)
        {
            string parameters = null;
            if (this.FilterKind == MarketFilterKind.Free)
                parameters = "kind=\"free\"";
            else if (this.FilterKind == MarketFilterKind.Paid)
                parameters = "kind=\"paid\"";
            else if (this.FilterKind == MarketFilterKind.Category)
                parameters = "category=\"" + this.Category.Id.ToString() + "\"";
            else if (this.FilterKind == MarketFilterKind.Updates)
                parameters = "kind=\"updates\"";

            if (this.FilterKind == MarketFilterKind.Updates)
                return devStoreClient.QueryProductUpdatesCount(parameters);
            else
                return devStoreClient.QueryProductsCount(parameters);
        }

        /// <summary>
        /// Products without an ExtensionId skip the installed-extension lookup and get null local
        /// info. Otherwise TryGetInstalledExtension supplies it through the out parameter.
        /// </summary>
        private MarketEntryViewModel CreateViewModel(IDevStoreClient devStoreClient, Product @extension)
        {
            IInstalledExtension localinfo;

            if (@extension.ExtensionId == null)
                localinfo = null;
            else
                this.ExtensionManager.TryGetInstalledExtension(@extension.ExtensionId, out localinfo);
            
            var viewModel = new MarketEntryViewModel(@extension, localinfo, this.DevStoreClient, this.DevStoreClientHost, this.AuthenticationService, this.ExtensionGalleryNotificationProvider);
            // The service locator fills the view model's remaining dependencies between BeginInit
            // and EndInit, so its initialization finishes only after injection.
            viewModel.BeginInit();
            this.DevEnv.ServiceLocator.ResolveDependencies(viewModel);
            viewModel.EndInit();

            return viewModel;
        }

        /// <summary>
        /// Reads the descriptor at call time, so the reload after SortSelectionChanged uses the new
        /// sort.
        /// </summary>
        private IQueryable<Product> GetSortedExtensions(IDevStoreClient client)
        {
            var sortDescriptor = this.sortData.CurrentSortDescriptor;

            return sortDescriptor.Sort(this.GetExtensions(client));
        }

    }
}
