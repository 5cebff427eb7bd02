/*
 * Drives a dialog in which the user accepts a EULA. At construction it asks the EULA client for
 * the current agreement of the user kind and derives its display URL. Switching EulaKind repeats
 * both steps, and loadedEula is always replaced before the URL because the URL is built from it.
 * Accepting fetches the agreement again and proceeds only if its version matches the one shown. It
 * then authenticates asynchronously, records acceptance through the store client, sets the dialog
 * result and closes the window. Declining only closes the window.
 */
using Eldalor.DevStore.Client.Properties;
using Eldalor.DevStore.Domain;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Clide;
using Clide.CommonComposition;
using Clide.Solution;

namespace Eldalor.DevStore.Client
{
    [Component]
    class LicenseDialogViewModel : ViewModel
    {
        IMessageBoxService userMessage;
        IDialogWindowFactory dialogFactory;
        private static readonly ITraceSource tracer = Tracer.GetSourceFor<LicenseDialogViewModel>();
        bool enableCommands;

        string header;
        string footer;

        string eulaUrl;

        bool eulaAccepted;

        EulaKind eulaKind;

        IAuthenticationService authentication;
        IUIThread uiThread;
        IDevStoreClient devStore;
        IAuthenticationContext authenticationContext;

        IEulasClient eulasClient;

        Eula loadedEula;

        public LicenseDialogViewModel(
            ISolutionExplorer solution,
            IMessageBoxService userMessage,
            IDialogWindowFactory dialogFactory,
            IDevStoreClient devStore,
            IAuthenticationContext authenticationContext,
            IAuthenticationService authentication,
            IUIThread uiThread,
            IEulasClient eulasClient)
        {
            Guard.NotNull(() => solution, solution);
            Guard.NotNull(() => userMessage, userMessage);
            Guard.NotNull(() => dialogFactory, dialogFactory);
            Guard.NotNull(() => authentication, authentication);
            Guard.NotNull(() => uiThread, uiThread);
            Guard.NotNull(() => authenticationContext, authenticationContext);
            Guard.NotNull(() => eulasClient, eulasClient);

            this.userMessage = userMessage;
            this.dialogFactory = dialogFactory;
            this.authentication = authentication;
            this.uiThread = uiThread;
            this.devStore = devStore;
            this.authenticationContext = authenticationContext;
            this.eulasClient = eulasClient;

            // The field is set directly, before GetCurrentEula, because that method reads the
            // EulaKind property. Going through the setter would reload the agreement and raise
            // notifications during construction.
            eulaKind = EulaKind.User;
            loadedEula = GetCurrentEula();
            eulaUrl = GetEulaUrl();
            header = "In order to continue using WoVS you are required to accept the following EULA:";
            footer = "Click \"I Accept\" if you accept the terms above, of click \"I Decline\" if you do not accept the terms above";
            EnableCommands = true;

            // Both commands receive the dialog window as their parameter, which OnAccept and
            // OnDecline use to set the result and close it.
            PublishCommand = new DelegateCommand<IDialogWindow>(OnAccept);
            CancelCommand = new DelegateCommand<IDialogWindow>(OnDecline);
        }

        public virtual string Header {
            get { return header; }
            // The equality check stops notifications when the same value is assigned again, and
            // each real change is announced through both RaiseChanged and OnPropertyChanged.
            set { if (!string.Equals(header, value)) { header = value; RaiseChanged(() => Header); OnPropertyChanged("Header"); } }
        }

        public virtual string Footer {
            get { return footer; }
            set { if (!string.Equals(footer, value)) { footer = value; RaiseChanged(() => Footer); OnPropertyChanged("Footer"); } }
        }

        public virtual string EulaUrl {
            get { return eulaUrl; }
            set { if (!string.Equals(eulaUrl, value)) { eulaUrl = value; RaiseChanged(() => EulaUrl); OnPropertyChanged("EulaUrl"); } }
        }

        public virtual bool EulaAccepted {
            get { return eulaAccepted; }
            set { if (!Equals(eulaAccepted, value)) { eulaAccepted = value; RaiseChanged(() => EulaAccepted); OnPropertyChanged("EulaAccepted"); } }
        }

        public virtual bool EnableCommands {
            get { return enableCommands; }
            set {
                if (!Equals(enableCommands, value)) { enableCommands = value; RaiseChanged(() => EnableCommands); OnPropertyChanged("EnableCommands"); }
            }
        }

        public virtual EulaKind EulaKind {
            get { return eulaKind; }
            set {
                if (!Equals(eulaKind, value))
                {
                    // The field must change before GetCurrentEula, which reads EulaKind, and
                    // loadedEula must be replaced before EulaUrl is recomputed from it.
                    eulaKind = value;
                    //Loads the current eula for the selected kind
                    loadedEula = GetCurrentEula();
                    //Gets the official url for the eula
                    EulaUrl = GetEulaUrl();
                    RaiseChanged(() => EulaKind);
                    OnPropertyChanged("EulaKind");
                }
            }
        }

        ICommand publishCommand;
        public virtual ICommand PublishCommand {
            get { return publishCommand; }
            // The setter is private, so the commands stay the ones created in the constructor.
            private set { if (!Equals(publishCommand, value)) { publishCommand = value; OnPropertyChanged("PublishCommand"); } }
        }

        ICommand cancelCommand;
        public virtual ICommand CancelCommand {
            get { return cancelCommand; }
            private set { if (!Equals(cancelCommand, value)) { cancelCommand = value; OnPropertyChanged("CancelCommand"); } }
        }

        void OnAccept(IDialogWindow window)
        {
            // The agreement is fetched again so that a version published while the dialog was open
            // is not accepted unseen.
            var currentEula = GetCurrentEula();
            //Check if the versions are the same
            if (currentEula.Version != loadedEula.Version)
            {
                //If versions are not the same, we reload the information 
                userMessage.Show(Strings.Eula.NewVersionAvailable);
                loadedEula = currentEula;
                // The window stays open showing the new agreement, so the user must accept again.
                EulaUrl = GetEulaUrl();
            }
            else
                //And process the acceptance
                authentication.Authenticate()
                    .ContinueWith(t =>
                    {
                        // When authentication yields false, the method returns before the try
                        // block, so the window stays open and nothing is accepted.
                        if (!t.Result)
                        {
                            userMessage.Show(Strings.PublishDialogViewModel.AuthenticationRequired);
                            return;
                        }

                        try
                        {
                            devStore.Eulas.Accept(loadedEula);
                            // DialogResult becomes true only if Accept returned without throwing.
                            // A failure instead sets it false, shows the message and traces the
                            // exception.
                            window.DialogResult = true;
                        }
                        catch (Exception ex)
                        {
                            userMessage.Show(Strings.Eula.FailedToAcceptEula(ex.Message));
                            window.DialogResult = false;
                            tracer.TraceError(ex, ex.Message);
                        }
                        finally
                        {
                            // Closing in finally means the window closes after both a successful
                            // and a failed acceptance.
                            window.Close();
                        }
                    }).ContinueWith(t => tracer.TraceError(t.Exception, "Unexpected exception while publishing extension."), TaskContinuationOptions.OnlyOnFaulted);
        }

        void OnDecline(IDialogWindow window)
        {
            window.Close();
        }

        private string GetEulaUrl()
        {
            // With no agreement loaded, the URL is empty rather than null.
            if (loadedEula == null) return string.Empty;
            var url = this.loadedEula.Url;
            // One leading slash is stripped so the path joins cleanly to the fixed base address,
            // which already ends in a slash: "/eulas/user" becomes "eulas/user" and is appended to
            // the base.
            if (url.StartsWith("/")) url = url.Substring(1, url.Length - 1);
            if (!url.ToLower().StartsWith("http")) url = string.Format("{0}{1}", "https://api.store.example/", url);
            return url;
        }

        /// <summary>
        /// Gets the eula object from the service
        /// </summary>
        /// <returns>Eula object</returns>
        private Eula GetCurrentEula()
        {
            return eulasClient.GetCurrent(EulaKind);
        }
    }
}
