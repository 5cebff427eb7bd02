/*
 * Backs the add-funds dialog. SetCredits stores the chosen checkout option, and CheckOutCredits
 * later puts the signed-in user's name into its URL, opens that URL in the browser and closes the
 * view with a true result. CloseDialog closes the view with a false result instead. The bindable
 * properties raise change notification only when a new value differs from the current one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Eldalor.DevStore.Client.Properties;
using Eldalor.DevStore.Domain;
using Clide;
using Clide.CommonComposition;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Process = System.Diagnostics.Process;

namespace Eldalor.DevStore.Client
{
    [Component(IsSingleton = true)]
    internal class AddFundsViewModel : ViewModel
    {
        static readonly ITraceSource tracer = Tracer.GetSourceFor<PublishDialogViewModel>();

        IAuthenticationContext authenticationContext;
        IAuthenticationService authenticationService;
        IMessageBoxService userMessageService;
        IUIThread uiThread;
        /// <summary>
        /// Only SetCredits sets this and only CheckOutCredits reads it, so it stays null until an
        /// option is chosen.
        /// </summary>
        private CheckoutUrl checkoutUrl;
        private PaymentOptionsStore paymentOptionsStore;
        private IDevStoreClient devStore;
        private IHttpClientFactory httpFactory;
        private ObservableCollection<CheckoutUrl> paymentOptions;
        private ICommand checkOutCreditsCommand;
        private ICommand setCreditsCommand;
        private ICommand closeDialogCommand;

        public virtual ObservableCollection<CheckoutUrl> PaymentOptions
        {
            get { return paymentOptions; }
            private set
            {
                // object.Equals accepts null on either side, so assigning the same instance or
                // null again raises nothing.
                if (!object.Equals(paymentOptions, value))
                {
                    paymentOptions = value;
                    OnPropertyChanged(nameof(PaymentOptions));
                }
            }
        }

        public virtual ICommand CheckOutCreditsCommand
        {
            get { return checkOutCreditsCommand; }
            private set
            {
                if (!object.Equals(checkOutCreditsCommand, value))
                {
                    checkOutCreditsCommand = value;
                    OnPropertyChanged(nameof(CheckOutCreditsCommand));
                }
            }
        }

        /// <summary>
        /// SetCredits must run first, because checkoutUrl.Url is read without checking checkoutUrl
        /// for null. A null Url skips the browser step but still closes the view with a true
        /// result.
        /// </summary>
        public virtual void CheckOutCredits(IDialogWindow view)
        {
            var url = checkoutUrl.Url;

            if (url != null)
            {
                // Every "$customerId$" occurrence becomes the user name: with user "u1",
                // "...?c=$customerId$" becomes "...?c=u1".
                url = url.Replace("$customerId$", authenticationContext.User.Name);

                userMessageService.Show(
                    "You will be directed to the checkout page in a new browser window. After checkout, the 'Download' button will be enabled as soon as we receive the payment notification. This may take a few minutes.");
                try
                {
                    //open browser with url
                    Process.Start(url);

                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // For this one error code the exception text is also shown to the user. Either
                    // way the exception is rethrown, so the view is left open.
                    if (ex.ErrorCode == -2147467259)
                    {
                        userMessageService.Show(ex.Message);
                    }

                    throw;
                }
                catch (Exception ex)
                {
                    // A Win32Exception is handled only by the branch above, so this trace covers
                    // every other failure.
                    tracer.TraceError(ex, "Error while trying to open a browser window to complete checkout.");
                    throw;
                }
            }
            view.DialogResult = true;
            view.Close();
        }

        public virtual ICommand SetCreditsCommand
        {
            get { return setCreditsCommand; }
            private set
            {
                if (!object.Equals(setCreditsCommand, value))
                {
                    setCreditsCommand = value;
                    OnPropertyChanged(nameof(SetCreditsCommand));
                }
            }
        }

        /// <summary>
        /// This only stores the option; nothing is opened until CheckOutCredits runs.
        /// </summary>
        private void SetCredits(CheckoutUrl data)
        {
            checkoutUrl = data;
        }


        public virtual ICommand CloseDialogCommand
        {
            get { return closeDialogCommand; }
            private set
            {
                if (!object.Equals(closeDialogCommand, value))
                {
                    closeDialogCommand = value;
                    OnPropertyChanged(nameof(CloseDialogCommand));
                }
            }
        }

        public virtual void CloseDialog(IDialogWindow view)
        {

            // The false result lets the opener tell a dismissal apart from a checkout, which sets
            // true.
            view.DialogResult = false;
            view.Close();
        }

        /// <summary>
        /// Items are added in enumeration order with no duplicate check.
        /// </summary>
        void AddRange<T>(ICollection<T> source, IEnumerable<T> collection)
        {
            foreach (var item in collection)
            {
                source.Add(item);
            }
        }
    }
}
