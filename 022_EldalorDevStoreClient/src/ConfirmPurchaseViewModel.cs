/*
 * Builds the data behind a purchase confirmation dialog. The constructor loads checkout options
 * through a PaymentOptionsStore and keeps the first one as the checkout target. The caller sets
 * the amount, tax and release properties before the dialog's commands run. Checking out fills the
 * placeholders in that option's URL, tells the user what happens next, opens the URL through the
 * shell and closes the dialog with a true result. Closing without checkout gives a false result.
 */
using Eldalor.DevStore.Domain;
using Clide.CommonComposition;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;

namespace Eldalor.DevStore.Client
{
    [Component]
    internal class ConfirmPurchaseViewModel : ViewModel
    {
        static readonly ITraceSource tracer = Tracer.GetSourceFor<PublishDialogViewModel>();
        IAuthenticationContext authenticationContext;
        IAuthenticationService authenticationService;
        Clide.IMessageBoxService userMessageService;
        Clide.IUIThread uiThread;
        /// <summary>
        /// Set once in the constructor to the first entry of PaymentOptions, or to the default when
        /// the list is empty.
        /// </summary>
        CheckoutUrl checkoutUrl;
        PaymentOptionsStore paymentOptionsStore;
        IDevStoreClient devStore;
        IHttpClientFactory httpFactory;
        /// <summary>
        /// Backing value for ReleaseName, stored as given; only the getter shortens it.
        /// </summary>
        string releaseName;

        /// <summary>
        /// Guard checks cover authenticationContext, userMessageService and httpFactory; the other
        /// services are stored as passed.
        /// </summary>
        public ConfirmPurchaseViewModel(IAuthenticationContext authenticationContext, IAuthenticationService authenticationService, Clide.IMessageBoxService userMessageService, Clide.IUIThread uiThread, IDevStoreClient devStore, IHttpClientFactory httpFactory)
        {
            Guard.NotNull(() => authenticationContext, authenticationContext);
            Guard.NotNull(() => userMessageService, userMessageService);
            Guard.NotNull(() => httpFactory, httpFactory);

            this.authenticationContext = authenticationContext;
            this.authenticationService = authenticationService;
            this.userMessageService = userMessageService;
            this.uiThread = uiThread;
            this.devStore = devStore;
            this.httpFactory = httpFactory;

            // The checkout goes through the first payment option the store offers.
            paymentOptionsStore = new PaymentOptionsStore(authenticationContext, httpFactory, userMessageService);
            PaymentOptions = new ObservableCollection<CheckoutUrl>();
            // A null result from GetPaymentData becomes an empty list, which leaves PaymentOptions
            // empty.
            AddRange(PaymentOptions, paymentOptionsStore.GetPaymentData() ?? new List<CheckoutUrl>());
            checkoutUrl = PaymentOptions.FirstOrDefault();

            // Both commands take the dialog window as their parameter so the handlers can set its
            // result and close it.
            CheckOutCreditsCommand = new Clide.DelegateCommand<Clide.IDialogWindow>(CheckOutCredits);
            CloseDialogCommand = new Clide.DelegateCommand<Clide.IDialogWindow>(CloseDialog);
        }

        public virtual ObservableCollection<CheckoutUrl> PaymentOptions { get; private set; }

        public virtual decimal StateTax { get; set; }

        public virtual decimal CityTax { get; set; }

        public virtual decimal CountyTax { get; set; }

        public virtual decimal DistrictTax { get; set; }

        public virtual decimal TotalTax { get; set; }

        public virtual decimal Amount { get; set; }

        /// <summary>
        /// TotalTax is set from outside and is not summed from the four tax parts here; for example
        /// Amount 10.00 and TotalTax 0.85 give 10.85.
        /// </summary>
        public virtual decimal Total
        {
            get { return Amount + TotalTax; }
        }

        public virtual string ReleaseId { get; set; }

        public virtual string ReleaseName
        {
            // A 60-character name becomes its first 50 characters plus "..." (53 characters),
            // since Remove(50) cuts the rest and Insert(50, ...) appends at the end; names of 50
            // or fewer characters pass unchanged.
            get { return releaseName.Length > 50 ? releaseName.Remove(50).Insert(50, "...") : releaseName; }
            set { releaseName = value; }
        }

        public virtual ICommand CheckOutCreditsCommand { get; private set; }

        public virtual void CheckOutCredits(Clide.IDialogWindow view)
        {
            var userId = authenticationContext.User.Name;

            // Fields are joined with '|' in the order user, release, city, state, county,
            // district, and invariant culture always writes '.' as the decimal point; for example
            // "ann|r1|0.5|1.25|0|0".
            var customData = String.Format("{0}|{1}|{2}|{3}|{4}|{5}", userId, ReleaseId, CityTax.ToString(CultureInfo.InvariantCulture), StateTax.ToString(CultureInfo.InvariantCulture), CountyTax.ToString(CultureInfo.InvariantCulture), DistrictTax.ToString(CultureInfo.InvariantCulture));
            var url = checkoutUrl.Url;
            if (url != null)
            {
                // Each Replace swaps every occurrence of its placeholder, and a template without
                // that placeholder is left as it was; the item name uses the shortened
                // ReleaseName.
                url = url.Replace("$custom$", customData);
                url = url.Replace("$amount$", Amount.ToString(CultureInfo.InvariantCulture));
                url = url.Replace("$itemname$", ReleaseName);
                url = url.Replace("$tax$", TotalTax.ToString(CultureInfo.InvariantCulture));

                userMessageService.Show("You will be directed to the checkout page in a new browser window. After checkout, please allow a few minutes for the provider to notify Teltarex Gallery about the payment.", "ObvaFen", MessageBoxButton.OK);
                try
                {
                    // Hands the finished URL to the shell, normally the default browser.
                    Process.Start(url);
                }
                catch (System.ComponentModel.Win32Exception werr)
                {
                    // For this one error code the exception text is shown to the user; in every
                    // case the exception is rethrown, so the dialog is not closed.
                    if (werr.ErrorCode == -2147467259)
                    {
                        userMessageService.Show(werr.Message, "Microsoft Visual Studio", MessageBoxButton.OK);
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    // Other failures are traced and rethrown, again leaving the dialog open.
                    tracer.TraceError(ex, "Error while trying to open a browser window o complete checkout.");
                    throw;
                }
            }

            // close the window..
            view.DialogResult = true;
            // This point is also reached when the option's URL is null, so the dialog then reports
            // success without opening anything.
            view.Close();
        }

        public virtual ICommand CloseDialogCommand { get; private set; }

        public virtual void CloseDialog(Clide.IDialogWindow view)
        {
            // A false result lets the caller tell a cancel apart from a checkout.
            view.DialogResult = false;
            view.Close();
        }

        /// <summary>
        /// Adds the items one by one in enumeration order, so an ObservableCollection raises one
        /// change per item.
        /// </summary>
        private void AddRange<T>(ICollection<T> source, IEnumerable<T> collection)
        {
            foreach (var item in collection)
            {
                source.Add(item);
            }
        }
    }
}
