/*
 * A WPF view model backs the signed-in user's dashboard. It exposes profile, balance and picture
 * data as bindable properties and user actions as commands. The constructor wires the commands,
 * watches its own Email changes, and immediately starts RefreshData. RefreshData authenticates on
 * a task, then reads the profile and pushes the values onto the UI thread through IUIThread. When
 * authentication is refused or loading fails, the view is asked to close through CloseRequested
 * and a message is shown. The picture comes from a Gravatar hash, an uploaded image, or nothing,
 * and the commands persist changes through devStore.Me.
 */
namespace Eldalor.DevStore.Client
{
    using System;
    using System.IO;
    using System.Security.Principal;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Clide;
    using Clide.CommonComposition;
    using Domain;
    using Microsoft.Win32;
    using Properties;

    /// <summary>
    /// Profile-derived properties are assigned inside uiThread.Invoke calls, and close requests are
    /// also routed through the UI thread.
    /// </summary>
    [Component]
    internal class DashboardViewModel : ViewModel, IDisposable
    {
        /// <summary>
        /// Shared by all instances; load and save activities and errors are traced here.
        /// </summary>
        private static readonly ITraceSource tracer = Tracer.GetSourceFor<DashboardViewModel>();
        /// <summary>
        /// Upper bound on a chosen picture file: 500 means at most 512000 bytes are read before
        /// probing for one more byte.
        /// </summary>
        private const int MaxImageFileSizeInKb = 500;
        /// <summary>
        /// Pixel size passed when building Gravatar URLs.
        /// </summary>
        private const int ImageSize = 104;
        private IDialogWindowFactory dialogFactory;
        private bool addFundsEnabled;
        private decimal balance;
        private string displayName;
        private string twitter;
        private Profile user;
        private DateTime? memberSince;
        /// <summary>
        /// Backing delegate for the explicit CloseRequested event, read by RequestClose.
        /// </summary>
        private EventHandler closeRequested;
        private string email;
        private string country;
        private string primaryEmail;
        private BitmapImage profilePicture;
        private IAuthenticationContext authenticationContext;
        private IAuthenticationService authenticationService;
        private IMessageBoxService userMessage;
        private IUIThread uiThread;
        private Visibility unverifiedEmailMessageVisibility;
        private string progressUserMessage;
        /// <summary>
        /// True when the stored profile has a non-empty Gravatar hash; this selects the picture
        /// source in PopulateProfile.
        /// </summary>
        private bool imageLinkedToGravatar;
        private IDevStoreClient devStore;
        private ICommand addFundsCommand;
        private ICommand signOutCommand;
        private ICommand saveCommand;
        private ICommand editCommand;
        private ICommand selectProfilePictureCommand;
        private ICommand linkToGravatarCommand;
        private ICommand refreshCommand;

        /// <summary>
        /// dialogFactory, authenticationContext, uiThread and userMessage are checked for null.
        /// RefreshData runs before the constructor returns, so authenticationService and devStore
        /// must already be usable here.
        /// </summary>
        public DashboardViewModel(IDialogWindowFactory dialogFactory, IAuthenticationContext authenticationContext, IUIThread uiThread, IMessageBoxService userMessage, IAuthenticationService authenticationService, IDevStoreClient devStore)
        {
            Guard.NotNull(() => dialogFactory, dialogFactory);
            Guard.NotNull(() => authenticationContext, authenticationContext);
            Guard.NotNull(() => uiThread, uiThread);
            Guard.NotNull(() => userMessage, userMessage);

            this.dialogFactory = dialogFactory;
            this.authenticationContext = authenticationContext;
            this.uiThread = uiThread;
            this.authenticationService = authenticationService;
            this.devStore = devStore;
            this.userMessage = userMessage;
            // Stays Hidden until the profile load decides whether an unverified email is pending.
            this.unverifiedEmailMessageVisibility = Visibility.Hidden;

            this.SignOutCommand = new DelegateCommand(this.SignOut);
            this.SaveCommand = new DelegateCommand(this.Save);
            this.EditCommand = new DelegateCommand(this.Edit);
            this.SelectProfilePictureCommand = new DelegateCommand(this.SelectProfilePicture);
            this.LinkToGravatarCommand = new DelegateCommand(this.LinkToGravatar);
            this.RefreshCommand = new DelegateCommand(this.RefreshData);

            // The property name is resolved once from the expression, so the handler only compares
            // strings on each event.
            var emailPropName = Reflect<DashboardViewModel>.GetPropertyName(x => x.Email);
            // A null or empty PropertyName means all properties changed, so the email notice is
            // recomputed in that case too.
            this.PropertyChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == emailPropName)
                    this.OnEmailChanged();
            };

            // Loading starts as soon as the component is created; the results arrive later from
            // task continuations.
            RefreshData();
        }

        /// <summary>
        /// Two continuations are chained. The first runs only when Authenticate completed normally.
        /// The second is attached to the first and runs when that first continuation faults or is
        /// canceled. If Authenticate itself faults, the first continuation is canceled, the second
        /// sees a null Exception, nothing is traced, and the view still closes with the cannot-load
        /// message.
        /// </summary>
        private void RefreshData()
        {
            // Assigned on the calling thread; PopulateProfile replaces it and then clears it to
            // null once the fields are filled.
            ProgressUserMessage = "Authenticating user.";

            this.authenticationService.Authenticate()
                .ContinueWith(t =>
                {
                    // A false result means the user did not authenticate: the view closes first
                    // and the message is shown afterwards, inside a single UI-thread call.
                    if (t.Result)
                    {
                        // Invalidate is called on Me before PopulateProfile reads its Profile.
                        this.devStore.Me.Invalidate();
                        this.PopulateProfile();
                        // PopulateProfile assigns user before it returns, so user is set here;
                        // this setter runs on the task thread, not the UI thread.
                        this.AddFundsEnabled = this.user.IsSeller;
                    }
                    else
                    {
                        this.uiThread.Invoke(() =>
                        {
                            this.RequestClose();
                            this.userMessage.Show(Resources.DashboardViewModel_AuthenticationRequired);
                        });
                    }
                }, TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.AttachedToParent)
                .ContinueWith(t =>
                {
                    // Only exceptions thrown while loading the profile reach here with an
                    // Exception; they are flattened so nested aggregate errors are traced
                    // together.
                    if (t.Exception != null)
                        tracer.TraceError(t.Exception.Flatten(), "Cannot load profile.");

                    this.uiThread.Invoke(() =>
                    {
                        this.RequestClose();
                        this.userMessage.Show(Resources.DashboardViewModel_CannotLoadProfile);
                    });
                }, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.AttachedToParent);
        }

        /// <summary>
        /// Runs on the continuation thread. The profile and balance are read off the UI thread, and
        /// all bindable properties are then assigned in one UI-thread call. An exception thrown
        /// while reading Profile leaves the first continuation faulted and triggers the cannot-load
        /// path.
        /// </summary>
        private void PopulateProfile()
        {
            ProgressUserMessage = "Reading user profile information.";
            using (tracer.StartActivity("Reading user profile information."))
            {
                this.user = this.devStore.Me.Profile;
                var amount = this.devStore.Me.Profile.Balance;

                this.uiThread.Invoke(() =>
                {
                    // With a pending address, Email shows it and the notice is visible. For
                    // example, Email "a@x" with UnverifiedEmail "b@x" gives Email "b@x" and
                    // Visible.
                    var hasUnverifiedEmail = !string.IsNullOrEmpty(this.user.UnverifiedEmail);

                    this.DisplayName = this.user.DisplayName;
                    this.Country = this.user.Country.Name;
                    // The time is truncated to midnight before conversion. Unless its Kind is
                    // Local, that midnight is treated as UTC, so at UTC−5 it becomes 19:00 on the
                    // previous day.
                    this.MemberSince = this.user.MemberSince.Date.ToLocalTime();
                    this.PrimaryEmail = this.user.Email;
                    this.Email = hasUnverifiedEmail ? this.user.UnverifiedEmail : this.user.Email;
                    this.Balance = amount;
                    this.ProgressUserMessage = null;
                    this.ImageLinkedToGravatar = !string.IsNullOrEmpty(this.user.Gravatar);
                    // Setting Email above fires OnEmailChanged, which sets Visible or Collapsed;
                    // this assignment comes after it, so its Visible/Hidden choice wins.
                    this.UnverifiedEmailMessageVisibility = hasUnverifiedEmail ? Visibility.Visible : Visibility.Hidden;

                    if (this.ImageLinkedToGravatar)
                    {
                        this.ProfilePicture = this.LoadBitmap(GravatarHelper.GetGravatarUrlForHash(this.user.Gravatar, ImageSize));
                    }
                    else if (this.user.Image != null)
                    {
                        this.uiThread.Invoke(() =>
                        {
                            // The image Id is appended as a relative segment; the trailing slash
                            // on the base URI keeps that base's last path segment.
                            var url = new Uri(new Uri("https://api.example/blobs/"), user.Image.Id.ToString());
                            this.ProfilePicture = this.LoadBitmap(url);
                        });
                    }
                    else
                    {
                        // With neither source, any picture from an earlier refresh is cleared.
                        this.ProfilePicture = null;
                    }

                });
            }
        }

        /// <summary>
        /// Closes the view once the context's user is no longer authenticated.
        /// </summary>
        private void OnIsAuthenticatedChanged(object sender, EventArgs e)
        {
            if (!this.authenticationContext.User.IsAuthenticated)
            {
                this.RequestClose();
            }
        }

        /// <summary>
        /// The delegate is copied before the null check, so a concurrent unsubscribe cannot null it
        /// between the check and the call. Invocation is marshalled to the UI thread, so the task
        /// continuations can call this directly.
        /// </summary>
        private void RequestClose()
        {
            var handler = this.closeRequested;
            if (handler != null)
            {
                this.uiThread.Invoke(() => handler(this, EventArgs.Empty));
            }
        }

        /// <summary>
        /// The explicit accessors store handlers in closeRequested so that RequestClose can read
        /// the combined delegate.
        /// </summary>
        public virtual event EventHandler CloseRequested
        {
            add { this.closeRequested += value; }
            remove { this.closeRequested -= value; }
        }

        /// <summary>
        /// The command properties share one pattern: a private setter that raises a change only
        /// when a different instance is assigned. The constructor assigns each once, except this
        /// one.
        /// </summary>
        public virtual ICommand AddFundsCommand
        {
            get { return this.addFundsCommand; }
            private set
            {
                if (!Equals(this.addFundsCommand, value))
                {
                    this.addFundsCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual ICommand SignOutCommand
        {
            get { return this.signOutCommand; }
            private set
            {
                if (!Equals(this.signOutCommand, value))
                {
                    this.signOutCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual ICommand SaveCommand
        {
            get { return this.saveCommand; }
            private set
            {
                if (!Equals(this.saveCommand, value))
                {
                    this.saveCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual ICommand EditCommand
        {
            get { return this.editCommand; }
            private set
            {
                if (!Equals(this.editCommand, value))
                {
                    this.editCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual ICommand SelectProfilePictureCommand
        {
            get { return this.selectProfilePictureCommand; }
            private set
            {
                if (!Equals(this.selectProfilePictureCommand, value))
                {
                    this.selectProfilePictureCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual ICommand LinkToGravatarCommand
        {
            get { return this.linkToGravatarCommand; }
            private set
            {
                if (!Equals(this.linkToGravatarCommand, value))
                {
                    this.linkToGravatarCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Re-runs the whole authenticate-and-load sequence, including closing the view when it
        /// fails.
        /// </summary>
        public virtual ICommand RefreshCommand
        {
            get { return this.refreshCommand; }
            private set
            {
                if (!Equals(this.refreshCommand, value))
                {
                    this.refreshCommand = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Opens the profile edit page through the shell's default handler; nothing is changed in
        /// this view model.
        /// </summary>
        private void Edit()
        {
            Process.Start("http://gallery.example/Profile/Edit");
        }

        private void Save()
        {
        }

        /// <summary>
        /// Returns true only when the hash differs from the profile's current one and
        /// ChangeGravatar does not throw. The same hash returns false without a call. A null hash
        /// unlinks, unless the profile has no hash, in which case it also returns false. Errors are
        /// traced and shown, then false is returned.
        /// </summary>
        private bool SaveImageGravatar(string gravatarHash)
        {
            using (tracer.StartActivity("Linking user profile picture to gravatar."))
            {
                try
                {
                    if (this.user.Gravatar != gravatarHash)
                    {
                        this.devStore.Me.ChangeGravatar(gravatarHash);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    tracer.TraceError(ex, "Error while linking user profile picture to gravatar.");
                    this.userMessage.Show("There was an error while linking user profile picture to gravatar. Please try again later.");
                }
            }

            return false;
        }

        /// <summary>
        /// An ArgumentException's message is shown to the user as is. Any other exception is traced
        /// and replaced with a generic message. Either way the result is false, so the caller keeps
        /// the old picture.
        /// </summary>
        private bool SaveImageStream(string filename, string contentType, Stream imageStream)
        {
            using (tracer.StartActivity("Updating user profile picture."))
            {
                try
                {
                    this.devStore.Me.ChangeImage(filename, contentType, imageStream, null);
                    return true;
                }
                catch (ArgumentException ex)
                {
                    this.userMessage.Show(ex.Message);
                }
                catch (Exception ex)
                {
                    tracer.TraceError(ex, "Error while updating profile picture.");
                    this.userMessage.Show("There was an error while updating profile picture. Please try again later.");
                }
            }

            return false;
        }

        /// <summary>
        /// Compares against the loaded profile's primary Email; Email is first assigned in
        /// PopulateProfile after user is set. Note this method yields Collapsed, whereas
        /// PopulateProfile yields Hidden.
        /// </summary>
        private void OnEmailChanged()
        {
            if (this.Email != user.Email)
            {
                this.UnverifiedEmailMessageVisibility = Visibility.Visible;
            }
            else
            {
                this.UnverifiedEmailMessageVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True when the address is new to both fields, or equals the primary address while another
        /// one is pending. With Email "a" and UnverifiedEmail "b": "c" gives true, "a" gives true,
        /// and "b" gives false. With UnverifiedEmail null, "a" gives false.
        /// </summary>
        private static bool EmailWasUpdated(string email, Profile profile)
        {
            return profile.Email != email && profile.UnverifiedEmail != email
                || profile.Email == email && profile.UnverifiedEmail != null;
        }

        /// <summary>
        /// The store is signed out before the view is asked to close.
        /// </summary>
        private void SignOut()
        {
            this.devStore.SignOut();
            this.RequestClose();
        }

        /// <summary>
        /// Picks a file, maps its extension to a content type, and enforces the size limit. It then
        /// decodes and uploads the bytes, and shows the new picture only if the upload succeeds.
        /// </summary>
        private void SelectProfilePicture()
        {
            var dialog = new OpenFileDialog();
            dialog.FileName = "Profile"; // Default file name
            dialog.Filter = "Images|*.png;*.jpg"; // Filter files by extension

            if (dialog.ShowDialog() == true)
            {
                // Uppercasing with the invariant culture makes the match case-insensitive; a typed
                // ".jpeg" name maps to the same type as ".jpg".
                var extension = Path.GetExtension(dialog.FileName).ToUpperInvariant();
                string contentType;

                switch (extension)
                {
                    case ".PNG": contentType = "image/png"; break;
                    case ".JPG": case ".JPEG": contentType = "image/jpg"; break;
                    // Any other extension leaves contentType null and produces the format message
                    // below.
                    default: contentType = null; break;
                }

                if (contentType != null)
                {
                    try
                    {
                        byte[] image;
                        using (var reader = new BinaryReader(dialog.OpenFile()))
                        {
                            // Reads up to 512000 bytes. A successful read of one more byte means
                            // the file is larger, so a 512000-byte file passes and a 512001-byte
                            // file is rejected.
                            image = reader.ReadBytes(MaxImageFileSizeInKb * 1024);

                            if (reader.ReadBytes(1).Length > 0)
                            {
                                this.userMessage.Show(string.Format(CultureInfo.CurrentUICulture, "Image size is to large. The file cannot exceed {0}KB.", MaxImageFileSizeInKb));
                                return;
                            }
                        }

                        // Separate MemoryStreams over the same bytes give the bitmap and the
                        // upload their own stream positions. ProfilePicture changes only when
                        // SaveImageStream returns true.
                        var bitmap = LoadBitmap(new MemoryStream(image));
                        if (SaveImageStream(dialog.FileName, contentType, new MemoryStream(image)))
                        {
                            this.ProfilePicture = bitmap;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read and decode errors are traced at verbose level with only the
                        // exception type.
                        tracer.TraceVerbose("Error trying to read the profile image from {0}. ({1})", dialog.FileName, ex.GetType());
                        this.userMessage.Show(string.Format("There was an error trying to read the image from {0}.", dialog.FileName));
                    }
                }
                else
                {
                    this.userMessage.Show("The picture must be in either PNG or JPG format.");
                }
            }
        }

        /// <summary>
        /// Null input means the box was cancelled and nothing happens. Blank input unlinks, but
        /// only when a Gravatar is linked. Otherwise the address is hashed and checked for an
        /// existing Gravatar before it is saved; a null hash shows nothing.
        /// </summary>
        private void LinkToGravatar()
        {
            var email = this.userMessage.InputBox("Please enter the e-mail address you want to use to link to Gravatar.\nNote that the address will not be stored by WoVS nor seen by other users, as only the computed hash will be stored.");
            if (email != null)
            {
                if (!string.IsNullOrWhiteSpace(email))
                {
                    var hash = GravatarHelper.HashEmailAddress(email);
                    if (hash != null)
                    {
                        if (GravatarHelper.GravatarExistsForHash(hash))
                        {
                            if (this.SaveImageGravatar(hash))
                            {
                                this.ImageLinkedToGravatar = true;
                                this.ProfilePicture = this.LoadBitmap(GravatarHelper.GetGravatarUrlForHash(hash, ImageSize, true));
                                this.userMessage.Show("Gravatar image successfully linked.");
                            }
                        }
                        else
                        {
                            this.userMessage.Show("Gravatar image could not be retrieved. Please make sure you enter an e-mail address that is currently associated with a Gravatar and that you have network connectivity, and try again later.");
                        }
                    }
                }
                else if (this.ImageLinkedToGravatar)
                {
                    // The save result is ignored: the flag and the picture are cleared whatever
                    // happened.
                    this.SaveImageGravatar(null);
                    this.ImageLinkedToGravatar = false;
                    this.ProfilePicture = null;
                    this.userMessage.Show("Gravatar image successfully unlinked.");
                }
            }
        }

        /// <summary>
        /// The bitmap keeps the given stream as its source, and this method does not dispose it.
        /// </summary>
        private static BitmapImage LoadBitmap(Stream stream)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// OnLoad caches the whole image at load time. IgnoreImageCache makes a URI that is reused
        /// after a picture change load again rather than come from WPF's image cache.
        /// </summary>
        private BitmapImage LoadBitmap(Uri uri)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            return bitmap;
        }

        #region Binding properties

        /// <summary>
        /// Each binding setter compares the old and new values, then calls both RaiseChanged and
        /// OnPropertyChanged; Twitter only calls OnPropertyChanged.
        /// </summary>
        public virtual bool AddFundsEnabled
        {
            get { return this.addFundsEnabled; }
            set
            {
                if (!Equals(this.addFundsEnabled, value))
                {
                    this.addFundsEnabled = value;
                    this.RaiseChanged(() => this.AddFundsEnabled);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual decimal Balance
        {
            get { return this.balance; }
            set
            {
                if (!Equals(this.balance, value))
                {
                    this.balance = value;
                    this.RaiseChanged(() => this.Balance);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (!Equals(this.displayName, value))
                {
                    this.displayName = value;
                    this.RaiseChanged(() => this.DisplayName);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual DateTime? MemberSince
        {
            get { return this.memberSince; }
            set
            {
                if (!Equals(this.memberSince, value))
                {
                    this.memberSince = value;
                    this.RaiseChanged(() => this.MemberSince);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual string Twitter
        {
            get { return this.twitter; }
            set
            {
                if (!Equals(this.twitter, value))
                {
                    this.twitter = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The change notification from this setter drives OnEmailChanged through the handler
        /// registered in the constructor.
        /// </summary>
        public virtual string Email
        {
            get { return this.email; }
            set
            {
                if (!Equals(this.email, value))
                {
                    this.email = value;
                    this.RaiseChanged(() => this.Email);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual string Country
        {
            get { return this.country; }
            set
            {
                if (!Equals(this.country, value))
                {
                    this.country = value;
                    this.RaiseChanged(() => this.Country);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual string PrimaryEmail
        {
            get { return this.primaryEmail; }
            set
            {
                if (!Equals(this.primaryEmail, value))
                {
                    this.primaryEmail = value;
                    this.RaiseChanged(() => this.PrimaryEmail);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual BitmapImage ProfilePicture
        {
            get { return this.profilePicture; }
            set
            {
                if (!Equals(this.profilePicture, value))
                {
                    this.profilePicture = value;
                    this.RaiseChanged(() => this.ProfilePicture);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual Visibility UnverifiedEmailMessageVisibility
        {
            get { return this.unverifiedEmailMessageVisibility; }
            set
            {
                if (!Equals(this.unverifiedEmailMessageVisibility, value))
                {
                    this.unverifiedEmailMessageVisibility = value;
                    this.RaiseChanged(() => this.UnverifiedEmailMessageVisibility);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual string ProgressUserMessage
        {
            get { return this.progressUserMessage; }
            set
            {
                if (!Equals(this.progressUserMessage, value))
                {
                    this.progressUserMessage = value;
                    this.RaiseChanged(() => this.ProgressUserMessage);
                    this.OnPropertyChanged();
                }
            }
        }

        public virtual bool ImageLinkedToGravatar
        {
            get { return this.imageLinkedToGravatar; }
            set
            {
                if (!Equals(this.imageLinkedToGravatar, value))
                {
                    this.imageLinkedToGravatar = value;
                    this.RaiseChanged(() => this.ImageLinkedToGravatar);
                    this.OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Disposable support

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Calls the virtual overload with true so derived classes can release resources, then
            // suppresses finalization for this instance.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
		/// <remarks>
        /// <para>
        /// <b>Dispose(bool)</b> executes in two distinct scenarios.
        /// </para>
        /// <para>
        /// If disposing equals <see langword="true"/>, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// </para>
        /// <para>
        /// If disposing equals <see langword="false"/>, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </para>
        /// </remarks>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        #endregion
    }
}
