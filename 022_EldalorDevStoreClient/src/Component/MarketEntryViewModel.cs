namespace Eldalor.DevStore.Client.Component
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data.Services.Client;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Clide;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.ExtensionManager;
    using Microsoft.VisualStudio.ExtensionManager.UI;
    using Microsoft.Win32;
    using Notifications;
    using Eldalor.DevStore.Client.Properties;
    using Contracts;
    using Domain;
    using System.ComponentModel;
    using Clide.Decorators;

    /// <summary>
    /// Represents an extension in the Market.
    /// </summary>
    internal partial class MarketEntryViewModel : VsExtensionViewModel, ISupportInitialize, ISupportUpdate
    {
        /// <summary>
        /// Caption of every message box shown by this view model.
        /// </summary>
        private const string
            StoreName = "Teltarex Studio";

        /// <summary>
        /// Number of reviews fetched per Load more page.
        /// </summary>
        private const int
            ReviewItemsPage = 3;

        private static readonly ITraceSource tracer = Tracer.GetSourceFor<MarketEntryViewModel>();

        /// <summary>
        /// Rating texts.
        /// </summary>
        private static readonly string[] ratingTexts = new[]
        {
            string.Empty,
            Resources.MarketEntryViewModel_Rating1Star,
            Resources.MarketEntryViewModel_Rating2Stars,
            Resources.MarketEntryViewModel_Rating3Stars,
            Resources.MarketEntryViewModel_Rating4Stars,
            Resources.MarketEntryViewModel_Rating5Stars,
        };

        private bool _canReview;

        private string _comment;

        private byte rating;

        private bool _isLoadingReviews;

        private bool _isCommentVisible, _isEditingReview;

        private bool isSelected;

        private bool isAddingFunds;

        private bool isOwned;

        private IDevStoreClient devStoreClient;

        private IAuthenticationService authenticationService;

        private IDevStoreClientHost devStoreClientHost;

        private IExtensionGalleryUpdatesNotificationProvider notificationProvider;

        private Product extension;

        private IDevEnv devEnv;

        private IUIThread uiThread;

        private IMessageBoxService userMessages;

        private IVsExtensionManager extensionManager;

        private IDialogWindowFactory dialogFactory;

        private IHttpClientFactory clientFactory;

        private Uri iconUri;

        private bool isUpgrade;

        private bool isUpdate;

        private decimal price;

        private IInstalledExtension installedExtension;

        private Command editReviewCommand;

        private ICommand loadMoreCommand;

        private ICommand command;

        private bool isLoadMoreVisible;

        /// <summary>
        /// Backing field for <see cref="VsixVersion"/> property.
        /// </summary>
        private Version vsixVersion;

        /// <summary>
        /// Backing field for <see cref="Release"/> property.
        /// </summary>
        private Release release;

        /// <summary>
        /// Backing field for <see cref="Reviews"/> property.
        /// </summary>
        private ObservableCollection<ReviewViewModel> reviews;

        public ICommand marketActionCommand, downloadTrialCommand;

        /// <summary>
        /// MarketState describes the view state of the extension presentation
        /// </summary>
        private string marketState;

        /// <summary>
        /// Represents the MarketState enumeration values
        /// </summary>
        public static class MarketStates
        {
            /// <summary>
            /// MarketState in which CanExecuteMarketAction returns false
            /// </summary>
            public const string NoMarketAction = "NoMarketAction";
            /// <summary>
            /// MarketState that allows the user to buy a free extension.
            /// </summary>
            public const string FreePurchase = "FreePurchase";
            /// <summary>
            /// MarketState that allows the user to buy a paid extension.
            /// </summary>
            public const string PaidPurchase = "PaidPurchase";
            /// <summary>
            /// MarketState that shows the message and button to press for 
            /// purchase after the user modifies his profile
            /// </summary>
            public const string ConfirmPurchase = "ConfirmPurchase";
            /// <summary>
            /// MarketState for installing owned free and paid extensions.
            /// </summary>
            public const string Install = "Install";
            /// <summary>
            /// MarketState that allows the user to get a new version of a free extension.
            /// </summary>
            public const string FreeUpdate = "FreeUpdate";
            /// <summary>
            /// MarketState that allows the user to update a paid extension.
            /// </summary>
            public const string PaidUpdate = "PaidUpdate";
        }

        /// <summary>
        /// Initializes a new instance of the MarketEntryViewModel class.
        /// </summary>
        /// <param name="extension">The extension to be shown in the Market</param>
        /// <param name="installedExtension">Currently installed version of the given 
        /// extension</param>
        /// <param name="devStoreClient">A DevStore client instance used by command 
        /// actions in the UI.</param>
        public MarketEntryViewModel(Product extension, 
            IInstalledExtension installedExtension, IDevStoreClient devStoreClient,
            IDevStoreClientHost devStoreClientHost,
            IAuthenticationService authenticationService,
            IExtensionGalleryUpdatesNotificationProvider notificationProvider)
        {
            
            // installedExtension, devStoreClientHost and notificationProvider are not checked. A
            // null installedExtension means not installed, and a null notificationProvider skips
            // removing the update notification.
            Guard.NotNull(() => extension, extension);
            Guard.NotNull(() => devStoreClient, devStoreClient);
            Guard.NotNull(() => authenticationService, authenticationService);

            this.authenticationService = authenticationService;
            this.devStoreClient = devStoreClient;

            this.Extension = extension;
            this.InstalledExtension = installedExtension;
            this.devStoreClientHost = devStoreClientHost;
            this.notificationProvider = notificationProvider;
        }


        public void BeginInit()
        {
        }

        public void EndInit()
        {
            // Update runs before LoadMyReview because Update can set IsOwned, and LoadMyReview
            // checks ownership.
            Update(Extension);
            LoadMyReview();
        }

        void ISupportUpdate.Update()
        {
            // Fetches the product again by Id. A null result leaves the current state unchanged.
            var ext = devStoreClient.GetProduct(Extension.Id.ToString());
            if (ext != null)
            {
                Update(ext);
                LoadMyReview();
            }
        }

        private void Update(Product extension)
        {
            UIThread.Invoke(() =>
            {
                // Extension is replaced only by a different instance. Release is then reset to
                // that product's current release.
                if (extension != null && Extension != extension)
                {
                    Extension = extension;
                    Release = Extension.CurrentRelease;
                }

                // On the first call from EndInit, Release is still null and is taken from the
                // product.
                if (Release == null)
                    Release = Extension.CurrentRelease;

                // Pricing from the latest purchased release against the current version. Purchased
                // 2.0.0 with current 2.0.0 means owned. Purchased 1.2.0 with current 2.0.0 means a
                // lower major, so the upgrade price applies. Purchased 2.1.0 with current 2.3.0
                // means a free update at price 0. No purchase means full price.
                var hasPreviousPurchases = Extension.LatestPurchasedReleaseVersion != null;

                if (hasPreviousPurchases)
                {
                    if ((Version)Extension.LatestPurchasedReleaseVersion == VsixVersion)
                        IsOwned = true;
                    else if (Extension.LatestPurchasedReleaseVersion.Major < VsixVersion.Major)
                    {
                        Price = Extension.UpgradePrice;
                        IsUpgrade = true;
                    }
                    else
                    {
                        Price = decimal.Zero;
                        IsUpdate = true;
                    }
                }
                else
                {
                    Price = Extension.FullPrice;
                }

                // Both properties depend on Price, Release or the installed version, which may
                // have just changed.
                RaiseChanged(() => IsInstalled);
                RaiseChanged(() => IsTrialExtensionVisible);

                InitializeCommands();
                // This must follow the pricing block, because the state is derived from
                // IsInstalled, IsOwned, IsUpdate, IsUpgrade and Price.
                ResetMarketState();

                // The icon defaults to the packaged no-image resource. An
                // InvalidOperationException while building it is swallowed and leaves the previous
                // thumbnail.
                try
                {
                    var iconUri = new Uri("pack://application:,,,/Eldalor.DevStore.Client;component/resources/no-image.png");
                    if (Release.Icon != null)
                    {
                        // The base address ends with a slash, so the icon id is appended as the
                        // last path segment, for example ".../blobs/<id>".
                        iconUri = new Uri(new Uri("https://api.store.example/blobs/"), Release.Icon.Id.ToString());
                    }

                    UIThread.Invoke(() =>
                    {
                        BitmapImage b = new BitmapImage();
                        b.BeginInit();
                        b.UriSource = iconUri;
                        b.EndInit();
                        MediumThumbnailImage = b;
                        RaiseChanged(() => MediumThumbnailImage);
                    });
                }
                catch (InvalidOperationException)
                {
                }
            });
        }

        /// <summary>
        /// Gets the product ID
        /// </summary>
        public override string Id
        {
            get { return Extension.ExtensionId; }
        }

        /// <summary>
        /// Gets the extension name.
        /// </summary>
        public override string Name
        {
            get { return Extension.Name; }
        }

        /// <summary>
        /// Gets the extension description.
        /// </summary>
        public override string Description
        {
            get { return this.Extension.RichDescription; }
        }

        /// <summary>
        /// Gets or sets a boolean indicating whether the presentation element is selected.
        /// </summary>
        public override bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (!object.Equals(this.isSelected, value))
                {
                    if (this.isSelected != value)
                    {
                        this.isSelected = value;
                        this.RaiseChanged(() => this.IsSelected);
                        // A change of selection recomputes the market state.
                        this.ResetMarketState();
                    }

                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        public override float Priority
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets or sets the development environment.
        /// </summary>
        public virtual IDevEnv DevEnv
        {
            get { return this.devEnv; }
            set
            {
                if (!object.Equals(this.devEnv, value))
                {
                    this.devEnv = value;
                    this.OnPropertyChanged("DevEnv");
                }
            }
        }

        /// <summary>
        /// Gets or sets the UI thread synchronizer.
        /// </summary>
        public virtual IUIThread UIThread
        {
            get { return this.uiThread; }
            internal set
            {
                if (!object.Equals(this.uiThread, value))
                {
                    this.uiThread = value;
                    this.OnPropertyChanged("UIThread");
                }
            }
        }

        /// <summary>
        /// Gets or sets the service used to display message boxes.
        /// </summary>
        public virtual IMessageBoxService UserMessages
        {
            get { return this.userMessages; }
            internal set
            {
                if (!object.Equals(this.userMessages, value))
                {
                    this.userMessages = value;
                    this.OnPropertyChanged("UserMessages");
                }
            }
        }

        /// <summary>
        /// Gets or sets the VSIX installation manager.
        /// </summary>
        [WithType(typeof(SVsExtensionManager))]
        public virtual IVsExtensionManager ExtensionManager
        {
            get { return this.extensionManager; }
            internal set
            {
                if (!object.Equals(this.extensionManager, value))
                {
                    this.extensionManager = value;
                    this.OnPropertyChanged("ExtensionManager");
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog factory used to launch confirmation windows.
        /// </summary>
        public virtual IDialogWindowFactory DialogFactory
        {
            get { return this.dialogFactory; }
            internal set
            {
                if (!object.Equals(this.dialogFactory, value))
                {
                    this.dialogFactory = value;
                    this.OnPropertyChanged("DialogFactory");
                }
            }
        }

        /// <summary>
        /// Gets or sets the HttpClient factory.
        /// </summary>
        public virtual IHttpClientFactory ClientFactory
        {
            get { return this.clientFactory; }
            private set
            {
                if (!object.Equals(this.clientFactory, value))
                {
                    this.clientFactory = value;
                    this.OnPropertyChanged("ClientFactory");
                }
            }
        }

        /// <summary>
        /// Gets or sets the extension icon Uri.
        /// </summary>
        public virtual Uri IconUri
        {
            get { return this.iconUri; }
            set
            {
                if (this.iconUri != value)
                {
                    this.iconUri = value;
                    this.OnPropertyChanged("IconUri");
                }
            }
        }

        /// <summary>
        /// Gets or sets product review.
        /// </summary>
        public virtual string Comment
        {
            get { return this._comment; }
            set
            {
                if (!string.Equals(this._comment, value))
                {
                    if (this._comment != value)
                    {
                        this._comment = value;
                        this.RaiseChanged(() => this.Comment);
                    }

                    this.OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Indicates whether the extension is installed.
        /// </summary>
        public virtual bool IsInstalled
        {
            get
            {
                // Installed means an install date exists and the installed version is at least the
                // market version. Installed 1.4 against market 1.5 is not installed, so a market
                // action is still offered. The date check also covers a null InstalledExtension
                // before Header is read.
                return this.DateInstalled.HasValue &&
                       this.InstalledExtension.Header.Version >= this.VsixVersion;
            }
        }

        /// <summary>
        /// Gets an indication whether user has already premission to download current extension version.
        /// Returns true for free extensions by default.
        /// </summary>
        public virtual bool IsOwned
        {
            get
            {
                return isOwned;
            }

            set
            {
                if (!object.Equals(this.isOwned, value))
                {
                    if (this.isOwned != value)
                    {
                        this.isOwned = value;
                        this.RaiseChanged(() => this.IsOwned);
                        this.RaiseChanged(() => this.IsUpdateAvailable);
                        this.ResetMarketState();
                    }

                    this.OnPropertyChanged("IsOwned");
                }
            }
        }

        /// <summary>
        /// Gets an indication that the extension price needs an upgrade.
        /// </summary>
        public virtual bool IsUpgrade
        {
            get { return this.isUpgrade; }
            private set
            {
                if (!object.Equals(this.isUpgrade, value))
                {
                    this.isUpgrade = value;
                    this.OnPropertyChanged("IsUpgrade");
                }
            }
        }

        /// <summary>
        /// Gets an indication that the user is entitled to update the currently installed extension
        /// with a free updated release.
        /// </summary>
        public virtual bool IsUpdate
        {
            get { return this.isUpdate; }
            private set
            {
                if (!object.Equals(this.isUpdate, value))
                {
                    this.isUpdate = value;
                    this.OnPropertyChanged("IsUpdate");
                }
            }
        }

        /// <summary>
        /// Gets an indication whether the extension is upgrade or free update, or the user 
        /// has already premission to download current extension version.
        /// </summary>
        public virtual bool IsUpdateAvailable
        {
            get
            {
                return this.IsUpdate || this.IsUpgrade || this.IsOwned;
            }
        }

        /// <summary>
        /// Gets the extension price.
        /// </summary>
        public virtual decimal Price
        {
            get { return this.price; }
            private set
            {
                if (!decimal.Equals(this.price, value))
                {
                    this.price = value;
                    this.OnPropertyChanged("Price");
                }
            }
        }

        /// <summary>
        /// Gets an indication that the price is visible. Price is visible if the client is 
        /// configured to support paid products.
        /// </summary>
        public virtual bool IsPriceVisible
        {
            get
            {
                return this.devStoreClient.Me.Settings.PaidProductsEnabled;
            }
        }

        /// <summary>
        /// Gets the publisher name.
        /// </summary>
        public virtual string Author
        {
            get { return Extension.Author; }
        }

        /// <summary>
        /// Gets the logo of the current extension version's owner company.
        /// </summary>
        public virtual BitmapImage CompanyLogo
        {
            get
            {
                // A new BitmapImage is built on every read. The Release setter raises CompanyLogo
                // so bindings read it again.
                if (this.release.CompanyLogo == null)
                    return null;
                else
                {
                    var hc = new Uri(new Uri("https://api.store.example/blobs/"), release.CompanyLogo.Id.ToString());
                    return LoadBitmap(hc);
                }
            }
        }



        /// <summary>
        /// Gets the extension's URL for more information.
        /// </summary>
        public virtual string MoreInfoUrl
        {
            get { return this.Extension.MoreInfoUrl; }
        }

        /// <summary>
        /// Indicates whether More Info About This Extension link should be shown.
        /// </summary>
        public virtual bool HasMoreInfoUrl
        {
            get { return !string.IsNullOrWhiteSpace(this.MoreInfoUrl); }
        }

        /// <summary>
        /// Gets the extension's URL for getting started information.
        /// </summary>
        public virtual string GettingStartedUrl
        {
            get { return this.Extension.GettingStartedUrl; }
        }

        /// <summary>
        /// Indicates whether About Using This Extension link should be shown.
        /// </summary>
        public virtual bool HasGettingStartedUrl
        {
            get { return !string.IsNullOrWhiteSpace(this.GettingStartedUrl); }
        }

        /// <summary>
        /// Gets the extension's version number.
        /// </summary>
        /// <value>The extension's version number.</value>
        public virtual Version VsixVersion
        {
            get { return this.vsixVersion ?? (this.vsixVersion = (Version)this.Extension.Version); }
        }

        /// <summary>
        /// Gets the extension's installation date.
        /// </summary>
        /// <value>The extension's installation date.</value>
        public virtual DateTime? DateInstalled
        {
            get { return this.InstalledExtension == null || !this.InstalledExtension.InstalledOn.HasValue ? (DateTime?)null : this.InstalledExtension.InstalledOn.Value.DateTime; }
        }

        /// <summary>
        /// Gets the extension's download count.
        /// </summary>
        /// <value>The extension's download count.</value>
        public virtual int DownloadCount
        {
            get { return this.Extension.DownloadCount; }
        }

        /// <summary>
        /// Gets the extension's the avarage rating.
        /// </summary>
        /// <value>The extension's avarage rating.</value>
        public virtual double RatingAverage
        {
            get { return this.Extension.RatingAverage; }
        }

        /// <summary>
        /// Gets the extension's the number of times our users rated the extension.
        /// </summary>
        /// <value>The number of times users rated the extension.</value>
        public virtual int RatingCount
        {
            get { return this.Extension.RatingCount; }
        }

        /// <summary>
        /// Gets or sets indication that the extension comment is visible. 
        /// </summary>
        public virtual bool IsCommentVisible
        {
            get { return this._isCommentVisible; }
            set
            {
                if (!object.Equals(this._isCommentVisible, value))
                {
                    if (this._isCommentVisible != value)
                    {
                        this._isCommentVisible = value;
                        this.RaiseChanged(() => this.IsCommentVisible);
                    }

                    this.OnPropertyChanged("IsCommentVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets indication whether the user is editing the review.
        /// </summary>
        public virtual bool IsEditingReview
        {
            get { return this._isEditingReview; }
            set
            {
                if (!object.Equals(this._isEditingReview, value))
                {
                    if (this._isEditingReview != value)
                    {
                        this._isEditingReview = value;
                        this.RaiseChanged(() => this.IsEditingReview);
                    }

                    this.OnPropertyChanged("IsEditingReview");
                }
            }
        }

        /// <summary>
        /// Gets an indication that the release is free.
        /// </summary>
        public virtual bool IsFree
        {
            // Derived from Price, which is zero until Update has run.
            get { return this.Price == 0m; }
        }

        /// <summary>
        /// Gets an indication whether the extension is a trial.
        /// </summary>
        public virtual bool IsTrial
        {
            get { return this.Release.IsTrial; }
        }

        /// <summary>
        /// Gets an indication that the IsTrial Extension control is visible.
        /// </summary>
        public virtual bool IsTrialExtensionVisible
        {
            // The trial link shows only for a release with a trial, a non-zero price, and no
            // installed copy at the current version.
            get { return this.Release.Trial != null && this.Price > 0m && !this.IsInstalled; }
        }

        /// <summary>
        /// Gets or sets the given rating.
        /// </summary>
        public virtual byte Rating
        {
            get
            {
                return this.rating;
            }

            set
            {
                if (!object.Equals(this.rating, value))
                {
                    if (this.rating != value)
                    {
                        this.rating = value;
                        // Choosing a rating opens the comment box.
                        this.IsCommentVisible = true;
                        this.RaiseChanged(() => this.Rating);
                        this.RaiseChanged(() => this.RatingText);
                    }

                    this.OnPropertyChanged("Rating");
                    this.OnPropertyChanged("RatingText");
                }
            }
        }

        /// <summary>
        /// Gets the description of the product's average rating.
        /// </summary>
        public virtual string RatingText
        {
            // Indexes ratingTexts by the stored rating, so the rating must stay in 0..5.
            get { return ratingTexts[this.rating]; }
        }

        /// <summary>
        /// Gets or sets the installed extension.
        /// </summary>
        protected virtual IInstalledExtension InstalledExtension
        {
            get { return this.installedExtension; }
            private set
            {
                if (!object.Equals(this.installedExtension, value))
                {
                    this.installedExtension = value;
                    this.OnPropertyChanged("InstalledExtension");
                }
            }
        }

        /// <summary>
        /// Gets the market extension.
        /// </summary>
        protected virtual Product Extension
        {
            get { return this.extension; }
            private set
            {
                if (!object.Equals(this.extension, value))
                {
                    this.extension = value;
                    // These properties read from Extension, so they are raised whenever Extension
                    // changes.
                    this.RaiseChanged(() => this.DownloadCount);
                    this.RaiseChanged(() => this.Rating);
                    this.RaiseChanged(() => this.RatingAverage);
                    this.RaiseChanged(() => this.RatingCount);
                    this.RaiseChanged(() => this.RatingText);
                    this.OnPropertyChanged("Extension");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current release of the extension.
        /// </summary>
        protected virtual Release Release
        {
            get { return this.release; }
            private set
            {
                if (!object.Equals(this.release, value))
                {
                    this.release = value;
                    this.OnPropertyChanged("Release");
                    this.OnPropertyChanged("CompanyLogo");
                }
            }
        }

        /// <summary>
        /// Gets the extension review collection.
        /// </summary>
        public virtual ObservableCollection<ReviewViewModel> Reviews
        {
            get
            {
                // The collection is created and assigned before LoadMoreReviews runs.
                // LoadMoreReviewsAsync reads Reviews, and this order keeps that read from coming
                // back into this branch.
                if (this.reviews == null)
                {
                    this.reviews = new ObservableCollection<ReviewViewModel>();
                    LoadMyReview();
                    LoadMoreReviews();
                }

                return this.reviews;
            }
        }

        /// <summary>
        /// Gets or sets an indication whether the user can review some version of this extension.
        /// </summary>
        public virtual bool CanReview
        {
            get { return this._canReview; }
            set
            {
                if (!object.Equals(this._canReview, value))
                {
                    if (this._canReview != value)
                    {
                        this._canReview = value;
                        this.RaiseChanged(() => this.CanReview);
                    }

                    this.OnPropertyChanged("CanReview");
                }
            }
        }

        /// <summary>
        /// Gets the market action command.
        /// </summary>
        public virtual ICommand MarketActionCommand
        {
            get { return this.marketActionCommand; }
            private set
            {
                if (!object.Equals(this.marketActionCommand, value))
                {
                    this.marketActionCommand = value;
                    this.OnPropertyChanged("MarketActionCommand");
                }
            }
        }

        /// <summary>
        /// Gets the download trial command.
        /// </summary>
        public virtual ICommand DownloadTrialCommand
        {
            get { return this.downloadTrialCommand; }
            private set
            {
                if (!object.Equals(this.downloadTrialCommand, value))
                {
                    this.downloadTrialCommand = value;
                    this.OnPropertyChanged("DownloadTrialCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the edit review command.
        /// </summary>
        public virtual Command EditReviewCommand
        {
            get { return this.editReviewCommand; }
            private set
            {
                if (!object.Equals(this.editReviewCommand, value))
                {
                    this.editReviewCommand = value;
                    this.OnPropertyChanged("EditReviewCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Load more command.
        /// </summary>
        public virtual ICommand LoadMoreCommand
        {
            get { return this.loadMoreCommand; }
            private set
            {
                if (!object.Equals(this.loadMoreCommand, value))
                {
                    this.loadMoreCommand = value;
                    this.OnPropertyChanged("LoadMoreCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the submit review command.
        /// </summary>
        public virtual ICommand SubmitReviewCommand
        {
            get { return this.command; }
            private set
            {
                if (!object.Equals(this.command, value))
                {
                    this.command = value;
                    this.OnPropertyChanged("SubmitReviewCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether paging of reviews is in progress.
        /// </summary>
        public virtual bool IsLoadingReviews
        {
            get { return this._isLoadingReviews; }
            set
            {
                if (!object.Equals(this._isLoadingReviews, value))
                {
                    if (this._isLoadingReviews != value)
                    {
                        this._isLoadingReviews = value;
                        this.RaiseChanged(() => this.IsLoadingReviews);
                    }

                    this.OnPropertyChanged("IsLoadingReviews");
                }
            }
        }

        /// <summary>
        /// Gets or sets a an indication whether the Load more command is visible.
        /// </summary>
        public virtual bool IsLoadMoreVisible
        {
            get { return this.isLoadMoreVisible; }
            private set
            {
                if (!object.Equals(this.isLoadMoreVisible, value))
                {
                    this.isLoadMoreVisible = value;
                    this.OnPropertyChanged("IsLoadMoreVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets market state that defines the appearence options of the market item
        /// </summary>
        public virtual string MarketState
        {
            get { return this.marketState; }
            set
            {
                // Values should be MarketStates constants, since ExecuteMarketAction throws for
                // anything else.
                if (!string.Equals(this.marketState, value))
                {
                    if (this.marketState != value)
                    {
                        this.marketState = value;
                        this.RaiseChanged(() => this.MarketState);
                    }

                    this.OnPropertyChanged("MarketState");
                }
            }
        }

        /// <summary>
        /// Loads the bitmap
        /// </summary>
        /// <param name="uri">Bitmap Uri</param>
        /// <returns>BitmapImage</returns>
        private BitmapImage LoadBitmap(Uri uri)
        {

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = uri;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Verifies with the gallery that the product has been purchased
        /// </summary>
        /// <returns></returns>
        private Task VerifyPurchaseAsync()
        {
            var tokenSource = new CancellationTokenSource();

            return Task.Factory.StartNew(() =>
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // 40 x 15 seconds = 10 minutes
                        for (int i = 0; i < 40; i++)
                        {
                            var prod = devStoreClient.GetProduct(this.Extension.Id.ToString());

                            // Polling stops as soon as the gallery reports the current release as
                            // the latest purchased one.
                            if (prod != null && prod.LatestPurchasedReleaseVersion != null &&
                                prod.LatestPurchasedReleaseVersion == Extension.CurrentRelease.Version)
                            {
                                this.IsOwned = true;
                                break;
                            }

                            System.Threading.Thread.Sleep(1000 * 15);
                        }
                    }
                    catch
                    {
                        // Any failure ends polling silently. IsOwned then stays unchanged and the
                        // state stays NoMarketAction.
                        tokenSource.Cancel();
                    }
                }, tokenSource.Token).Wait();
            }, tokenSource.Token);
        }

        /// <summary>
        /// Asks for confirmation and if confirmed starts purchasing process
        /// </summary>
        private void ConfirmAndPurchase()
        {
            try
            {
                // Blocks until authentication finishes. A declined or failed login skips the
                // purchase.
                if (this.authenticationService.Authenticate().Result)
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    string message = null;

                    if (!this.devStoreClient.CanPurchase(Release, out message))
                    {
                        this.UserMessages.Show(message, StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                        return;
                    }

                    // Validate profile's country and, if required, state or zipcode.
                    var profile = this.devStoreClient.Me.Profile;

                    // A country is always required. For US profiles, state and zip code are
                    // required as well.
                    if (profile.Country == null || (profile.Country.Id == "US" && (string.IsNullOrEmpty(profile.State) || string.IsNullOrEmpty(profile.ZipCode))))
                    {
                        this.UserMessages.Show("You should complete your profile before you can buy an extension. You'll be redirected to your profile in a new browser window.", StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);

                        // The user is sent to edit the profile, and no purchase is attempted in
                        // this call.
                        Process.Start("http://gallery.store.example/Profile/Edit");
                    }
                    else
                    {
                        using (tracer.StartActivity("Adding funds"))
                        {
                            // The dialog is created before the tax lookup so the tax values can be
                            // set on its view model.
                            var confirmPurchaseDialog = DialogFactory.CreateDialog<TeltarexConfirmPurchaseDialog, ConfirmPurchaseViewModel>(DevEnv.ServiceLocator);

                            // Taxes are looked up only when the profile's country id occurs in
                            // this list. Other countries go straight to the dialog with no tax
                            // set.
                            if ("US DE GB FR ES".Contains(this.devStoreClient.Me.Profile.Country.Id))
                            {

                                using (var client = ClientFactory.CreateEntityClient(
                                        "https://api.store.example/products/"
                                    ))
                                {
                                    List<string> taxes = null;
                                    var response = client.TryGet(
                                        string.Format("getTaxes?releaseId={0}&buyerId={1}",
                                        release.Id, this.devStoreClient.Me.Profile.Id), out taxes);
                                    // The answer must start with "ACCEPT" and hold at least six
                                    // entries. Index 1 is state tax, 2 district, 3 county, 4 city
                                    // and 5 the total.
                                    if (response != null && taxes[0] == "ACCEPT")
                                    {
                                        ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).DistrictTax = Convert.ToDecimal(taxes[2], CultureInfo.InvariantCulture);
                                        ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).StateTax = Convert.ToDecimal(taxes[1], CultureInfo.InvariantCulture);
                                        ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).CityTax = Convert.ToDecimal(taxes[4], CultureInfo.InvariantCulture);
                                        ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).CountyTax = Convert.ToDecimal(taxes[3], CultureInfo.InvariantCulture);
                                        ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).TotalTax = Convert.ToDecimal(taxes[5], CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        // Any other answer stops the purchase before the dialog is
                                        // shown.
                                        this.UserMessages.Show("An error occurred while calculating tax, please check the information on your profile.", StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                                        return;
                                    }
                                }
                            }

                            ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).Amount = this.Price;
                            ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).ReleaseId = this.release.Id.ToString(); // buy active extension version only
                            ((ConfirmPurchaseViewModel)confirmPurchaseDialog.DataContext).ReleaseName = this.release.FullName.ToString(); // buy active extension version only

                            // The wait cursor is removed before the modal dialog so the user is
                            // not shown a busy cursor while deciding.
                            Mouse.OverrideCursor = null;
                            using (confirmPurchaseDialog as IDisposable)
                            {
                                // A dialog closed without a result counts as not confirmed.
                                this.isAddingFunds = confirmPurchaseDialog.ShowDialog().GetValueOrDefault();
                            }

                            if (this.isAddingFunds)
                            {
                                // The market action is disabled while the purchase is checked in
                                // the background. The IsOwned setter recomputes the state once the
                                // purchase is seen.
                                this.MarketState = MarketStates.NoMarketAction;
                                // The returned task is not awaited, so this method returns while
                                // polling continues.
                                this.VerifyPurchaseAsync();
                            }
                        }


                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early returns above, so the cursor is never
                // left as a wait cursor.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Buys the extension.
        /// </summary>
        private void BuyExtension()
        {
            // Owned products are never bought again. Free ones are purchased directly, and paid
            // ones go through the confirmation dialog.
            if (this.authenticationService.Authenticate().Result)
            {
                if (!this.IsOwned)
                {
                    if (this.IsFree)
                    {
                        this.BuyFreeExtension();
                    }
                    else
                    {
                        this.ConfirmAndPurchase();
                    }
                }
            }
        }

        /// <summary>
        /// Buys the free extension.
        /// </summary>
        private void BuyFreeExtension()
        {
            try
            {
                if (this.authenticationService.Authenticate().Result)
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    if (!IsOwned)
                    {
                        using (tracer.StartActivity("Performing purchase"))
                        {
                            try
                            {
                                string message = null;

                                if (!this.devStoreClient.CanPurchase(Release, out message))
                                {
                                    this.UserMessages.Show(message, StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                                    return;
                                }

                                // Setting IsOwned right after the purchase recomputes the market
                                // state. The product is then fetched again so price and ownership
                                // come from the server.
                                this.devStoreClient.Purchase(this.Release);
                                this.IsOwned = true;
                                Mouse.OverrideCursor = null;

                                UIThread.Invoke(() => ((ISupportUpdate)this).Update());
                            }
                            catch (DataServiceClientException e)
                            {
                                // Only a 503 is reported to the user. Other status codes are
                                // caught here and end the purchase without a message.
                                if (e.StatusCode == 503)
                                {
                                    this.UserMessages.Show("Teltarex Gallery is temporarily offline, please try again in a few minutes.", StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                                }
                            }
                            catch (DataServiceRequestException e)
                            {
                                // A 402 from the service is reported as insufficient balance. Any
                                // other request failure propagates to the caller.
                                var inner = e.InnerException as DataServiceClientException;
                                //Insufficient balance
                                if (inner != null && inner.StatusCode == 402)
                                    MessageBox.Show("User balance is not enough to buy the extension.");
                                else
                                    throw;
                            }
                        }
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Executes the correct action based on Market state.
        /// </summary>
        private void ExecuteMarketAction()
        {
            switch (this.MarketState)
            {
                case MarketStates.NoMarketAction:
                    {
                        break;
                    }
                case MarketStates.PaidPurchase:
                case MarketStates.PaidUpdate:
                    {
                        if (this.authenticationService.Authenticate().Result)
                        {
                            // If the product is already owned, this press only switches the state
                            // to Install. Installing takes another press.
                            if (this.IsOwned)
                            {
                                this.MarketState = MarketStates.Install;
                            }
                            else
                            {
                                this.BuyExtension();
                            }
                        }

                        break;
                    }
                case MarketStates.FreePurchase:
                case MarketStates.FreeUpdate:
                    {
                        // The purchase can fail or be refused, so ownership is checked again below
                        // before installing.
                        if (!IsOwned)
                        {
                            this.BuyFreeExtension();
                        }

                        // during the BuyFreeExtension call, we may end up at Market state 
                        // that does not introduce a need to install the extension
                        if (this.IsOwned)
                        {
                            // Install
                            this.InstallExtension();
                        }
                        break;
                    }
                case MarketStates.Install:
                    {
                        if (this.IsOwned)
                        {
                            // Install
                            this.InstallExtension();
                        }
                        break;
                    }
                // Any state not listed above throws, including MarketStates.ConfirmPurchase and
                // any other string set through MarketState.
                default:
                    {
                        throw new InvalidOperationException();
                    }
            }
        }

        /// <summary>
        /// Behavior command action - handles the 'Download Trial' hyperlink.
        /// </summary>
        private void ExecuteDownloadTrialAction()
        {
            if (this.authenticationService.Authenticate().Result)
            {
                this.InstallExtension(true);
            }
        }

        /// <summary>
        /// Resets the market state.
        /// </summary>
        private void ResetMarketState()
        {
            // Checks run in this order and the first match wins. An owned and installed product
            // therefore gets NoMarketAction, not Install. This runs again from Update, from the
            // IsSelected setter and from the IsOwned setter.
            if (IsInstalled)    // 1. If product is installed, no further market action is needed
            {
                MarketState = MarketStates.NoMarketAction;
            }
            else if (IsOwned && !IsInstalled)   // 2. In case of a download error, the product may be marked as owned, 
                                                // and user should have the possibility to install the old version
            {
                MarketState = MarketStates.Install;
            }
            else if (IsUpdate)  // 3. If the extension hasn't been purchased before, but has a previous released 
                                // version with the same major version number, it means that the product is a free update
            {
                MarketState = MarketStates.FreeUpdate;
            }
            else if (IsUpgrade) // 4. If the extension hasn't been purchased before, but has a previous released 
                                // version with lower major version number, it means that the product is a paid update
                                // or a free update, according to the price.
            {
                if (IsFree)
                {
                    MarketState = MarketStates.FreeUpdate;
                }
                else
                {
                    MarketState = MarketStates.PaidUpdate;
                }
            }
            else    // 5. If the extension hasn't been purchased and it doesn't have any previous major version
                    // and is not installed, it can be freely or paid purchased
            {
                if (IsFree)
                {
                    MarketState = MarketStates.FreePurchase;
                }
                else
                {
                    MarketState = MarketStates.PaidPurchase;
                }
            }
        }

        /// <summary>
        /// Installs the extension.
        /// </summary>
        public virtual void InstallExtension(bool trial = false)
        {
            var url = this.devStoreClient.GetDownloadUrl(this.Release.Id.ToString());

            // Download URLs carrying this marker are not VSIX packages. They are opened in the
            // browser, and only when they are absolute http or https URLs; otherwise nothing
            // happens.
            if (url.Contains("&nonVsix=1"))
            {
                if (IsWebUrl(url))
                {
                    System.Diagnostics.Process.Start(url);
                }
            }
            else
            {
                if (trial)
                {
                    // Appended with "&", so the download URL is expected to already have a query
                    // string.
                    url = url + "&trial=true";
                }

                // VSIX products download to a temporary file. Other products ask for a save
                // location, and cancelling that dialog ends the method before any download.
                var file = Path.GetTempFileName();

                if (!(this.Extension is VsixProduct))
                {
                    var sfg = new SaveFileDialog();
                    sfg.FileName = release.PrimaryBlob.Name;
                    sfg.OverwritePrompt = true;
                    if (sfg.ShowDialog() == true)
                    {
                        file = sfg.FileName;
                    }
                    else
                        return;
                }

                var activity = tracer.StartActivity("Downloading and installing extension: " + this.Extension.Name);

                var progressDialog = this.DialogFactory.CreateDialog<ProgressDialog>();
                progressDialog.SupportsCancel = true;
                progressDialog.UserMessage = string.Format("Downloading {0}...", this.Release.Name);

                var cancellationToken = new System.Threading.CancellationTokenSource();
                Task task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    this.DevEnv.StatusBar.ShowMessage(string.Format("Downloading {0}...", this.Release.Name));

                    var r = (HttpWebRequest)HttpWebRequest.Create(url);
                    r.Headers.Add("ClientVersion", devStoreClientHost.ClientVersion);
                    r.Headers.Add("ProductVersion", devStoreClientHost.ProductVersion);

                    var total = 0;
                    // Defaults are a 131072-byte (128 KiB) buffer and a 40000 ms (40 s) timeout.
                    // Both can be overridden by the BufferSize and Timeout values under this HKCU
                    // key. A value that does not convert makes the task fault, which is reported
                    // as a download failure.
                    var bufferSize = 128 * 1024;
                    r.Timeout = 40000;

                    var settings = Registry.CurrentUser.OpenSubKey(@"Software\Teltarex\ObvaFen\ExtensionManager", false);

                    if (settings != null)
                    {
                        bufferSize = Convert.ToInt32(settings.GetValue("BufferSize", bufferSize));
                        r.Timeout = Convert.ToInt32(settings.GetValue("Timeout", r.Timeout));
                    }

                    var buffer = new byte[bufferSize];

                    using (var response = (HttpWebResponse)r.GetResponse())
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            // FileMode.Create truncates an existing file, including the one
                            // GetTempFileName created.
                            using (var dest = new FileStream(file, FileMode.Create))
                            {
                                int read;
                                // Reading stops at end of stream or once cancellation is
                                // requested. Bytes already written stay in the file.
                                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0 && !cancellationToken.IsCancellationRequested)
                                {
                                    total += read;
                                    dest.Write(buffer, 0, read);     // Write to output stream.
                                    if (!cancellationToken.IsCancellationRequested)
                                    {
                                        // The percentage is the bytes read so far over the blob's
                                        // ContentLength. 5242880 of 20971520 bytes shows 25%.
                                        progressDialog.UserMessage = string.Format("Downloading {0} ({1}%)...", this.Release.Name, (int)((double)total / (double)this.release.PrimaryBlob.ContentLength * 100.0f));
                                        // Sizes are shown in MiB with two decimals, so 3145728
                                        // bytes shows as 3.00.
                                        progressDialog.ProgressMessage = string.Format("{0}/{1} MB", ((decimal)total / (decimal)(1024 * 1024)).ToString("N2"), ((decimal)release.PrimaryBlob.ContentLength / (decimal)(1024 * 1024)).ToString("N2"));
                                    }
                                }
                            }
                        }
                    }
                }, cancellationToken.Token);

                // Install when finished
                var installTask = task.ContinueWith(t =>
                {
                    if (!progressDialog.IsCanceled)
                        this.UIThread.Invoke(() => progressDialog.Close());

                    if (t.Status == TaskStatus.Faulted)
                    {
                        this.ShowError(t.Exception);
                    }
                    else
                    {
                        this.DevEnv.StatusBar.ShowMessage(string.Format("Downloaded {0} completed!", this.Release.Name));
                        UIThread.Invoke(() => ((ISupportUpdate)this).Update());
                        // Only VSIX products go to the installer. Other products stay at the path
                        // the user chose.
                        if (this.Extension is VsixProduct)
                        {
                            this.InstallDownloadedExtension(file);
                        }
                    }

                    activity.Dispose();
                }, cancellationToken.Token);

                try
                {
                    // Blocks until the continuation closes the dialog or the user cancels it.
                    // Exceptions from the dialog are swallowed.
                    progressDialog.ShowDialog();
                    if (progressDialog.IsCanceled)
                    {
                        cancellationToken.Cancel();
                        this.DevEnv.StatusBar.ShowMessage(string.Format("Download {0} canceled", this.Release.Name));
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Determines whether the given text is an absolute http or https URL.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Installs the downloaded extension
        /// </summary>
        /// <param name="tempFile">Temporary path and file name to store VSIX</param>
        private void InstallDownloadedExtension(string tempFile)
        {
            UIThread.Invoke(() =>
            {
                var installerDialog = new ExtensionInstallDialog();
                var extension = new VSGalleryEntry();

                // The installer dialog is given the local file path as its download address.
                extension.DownloadUrl = tempFile;

                var owner = Application.Current.MainWindow;

                // A fresh install when no installed copy is known; otherwise an update of the
                // installed one.
                bool installed = this.InstalledExtension == null ?
                    installerDialog.DownloadAndInstallExtension(extension, owner) :
                    installerDialog.DownloadAndInstallExtensionUpdate(this.InstalledExtension, extension, owner);

                // A message is shown only when installation failed and the installer recorded an
                // exception.
                if (!installed && installerDialog.LastException != null)
                {
                    this.UserMessages.Show(installerDialog.LastException.FormatMessage(@"Installation failed: {0}"),
                                            StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                }

                if (installed && notificationProvider != null)
                {
                    notificationProvider.RemoveNotificationForProduct(this.Extension);
                }

                IInstalledExtension ext;
                // The installed entry is read back so IsInstalled and the market state reflect the
                // new version.
                if (installed && this.ExtensionManager.TryGetInstalledExtension(this.Extension.ExtensionId, out ext))
                {
                    // Mark as installed if completed
                    InstalledExtension = ext;
                    this.ResetMarketState();
                    this.RaiseChanged(() => this.IsInstalled);
                    this.RaiseChanged(() => this.IsTrialExtensionVisible);
                }
            });
        }

        /// <summary>
        /// Shows in User message box the message associated with the current error.
        /// </summary>
        /// <param name="exception">The exception being handled.</param>
        private void ShowError(Exception exception)
        {
            var message = exception.FormatMessage(Resources.MarketEntryViewModel_DownloadFailed);
            tracer.TraceError(exception, message);
            UserMessages.Show(message, StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
        }

        /// <summary>
        /// Behavior command action - handles the 'Edit' hyperlink.
        /// </summary>
        public virtual void EditReview()
        {
            this.IsCommentVisible = true;
            this.IsEditingReview = true;
        }

        /// <summary>
        /// Loads more reviews.
        /// </summary>
        private void LoadMoreReviews()
        {
            // Set before the background load starts. LoadMoreReviewsAsync clears it on success and
            // on failure.
            IsLoadingReviews = true;
            var activity = tracer.StartActivity("Loading reviews of extension " + Extension.Name);

            // Reviews load on a pool thread, and a fault is reported to the user here.
            Task.Factory.StartNew(LoadMoreReviewsAsync)
                .ContinueWith(t =>
                {
                    if (t.Status == TaskStatus.Faulted)
                    {
                        var message = t.Exception.FormatMessage(Resources.MarketEntryViewModel_LoadReviewsFailed, Extension.Name);
                        tracer.TraceError(t.Exception, message);
                        this.UserMessages.Show(message, StoreName, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    }

                    activity.Dispose();
                }
            );
        }

        private void LoadMyReview()
        {
            try
            {
                // Only owners may review, and this reads the field that Update sets. When the
                // extension is not owned, CanReview and the review fields are left as they are.
                // Any failure while loading is ignored.
                bool canReview = isOwned;
                if (canReview)
                {
                    var review = devStoreClient.Me.GetReview(Extension.Id.ToString());
                    // The review is fetched on the calling thread and applied to bound properties
                    // on the UI thread.
                    UIThread.Invoke(() =>
                    {
                        if (review != null)
                        {
                            // The field is set directly, not through Rating, because the Rating
                            // setter would also force IsCommentVisible to true.
                            rating = review.Rating;
                            RaiseChanged(() => Rating);
                            Comment = review.Comment;
                        }
                        // With no saved review the form opens in edit mode so a new review can be
                        // written. An existing review is shown read-only until Edit is used.
                        IsEditingReview = review == null;
                        CanReview = canReview;
                    });
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads more reviews.
        /// </summary>
        private void LoadMoreReviewsAsync()
        {
            try
            {
                IQueryable<ProductReview> query;
                int count;

                // Reviews are paged by date rather than by index. The first page starts from
                // DateTime.MaxValue, so it takes the newest reviews. Each later page takes only
                // reviews strictly older than the last one already shown.
                var date = Reviews.Count == 0 ? DateTime.MaxValue : Reviews.Last().Date;

                query = this.devStoreClient.QueryReviews(Extension.Id.ToString());
                count = this.devStoreClient.QueryReviewsCount(this.extension.Id.ToString());

                // Only reviews with a comment are fetched, newest first, at most ReviewItemsPage
                // (3) per page. The filter, order and take run in the query; AsEnumerable makes
                // the ReviewViewModel projection run in memory.
                var reviews = query.Where(r => r.Date < date && r.Comment != null)
                    .OrderByDescending(r => r.Date)
                    .Take(ReviewItemsPage)
                    .AsEnumerable()
                    .Select(r => new ReviewViewModel(r, r.Author.DisplayName))
                    .ToArray();

                UIThread.Invoke(() =>
                {
                    Reviews.AddRange(reviews);

                    IsLoadingReviews = false;
                    // count is the total from QueryReviewsCount. With a count of 7, pages of 3
                    // give 3, 6 and then 7 shown reviews, so the Load more link hides after the
                    // third page.
                    IsLoadMoreVisible = Reviews.Count < count;
                    RaiseChanged(() => IsLoadMoreVisible);
                });
            }
            catch
            {
                // The loading flag is cleared on the UI thread before rethrowing, so the
                // continuation in LoadMoreReviews sees a Faulted task and shows the error.
                UIThread.Invoke(() => { IsLoadingReviews = false; });
                throw;
            }
        }


        /// <summary>
        /// Determines whether the extension review can be submitted.
        /// </summary>
        /// <returns>
        /// True if this extension review can be submitted.
        /// </returns>
        private bool CanSubmitReview()
        {
            // 1 to 5 are the star ratings that have texts. 0 means no rating, so it cannot be
            // submitted.
            return this.rating > 0 && this.rating < 6;
        }

        /// <summary>
        /// Behavior command action - handles the 'Submit' button.
        /// </summary>
        private void SubmitReview()
        {
            this.Rate();
            // Submitting toggles edit mode, leaving a review that was being edited in read-only
            // mode.
            this.IsEditingReview = !this.IsEditingReview;
            // Dropping the collection and raising the change makes bindings read Reviews again,
            // which builds a new collection and reloads it from the server.
            reviews = null; // reset review to get the correct data from server
            this.RaiseChanged(() => Reviews);
        }


        /// <summary>
        /// Posts the review.
        /// </summary>
        private void Rate()
        {
            // A null comment is posted as an empty string.
            devStoreClient.Me.PostReview(Extension.Id.ToString(), this.rating, this._comment ?? string.Empty);

            UIThread.Invoke(() =>
            {
                IsCommentVisible = true;

                ((ISupportUpdate)this).Update();
            });
        }
    }
}
