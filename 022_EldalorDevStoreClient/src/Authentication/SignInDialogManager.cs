using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Eldalor.DevStore.Client;

namespace Eldalor.DevStore.Client.Authentication
{
    [Clide.CommonComposition.Component(IsSingleton = true)]
    internal class SignInDialogManagerFactory
    {
        public virtual Func<ISignInDialogManager> ManagerFactory
        {
            // Every call of the factory builds a new manager with its own AppInformation, so
            // results are never shared between sign-ins.
            get { return () => new SignInDialogManager(new AppInformation() { ConsentRoot = new Uri("https://gallery.example/OAuth/") }); }
        }
    }

    /// <summary>
    /// Handles the user's sign in dialog display and user interaction.
    /// </summary>
    internal class SignInDialogManager : ISignInDialogManager
    {
        private readonly AppInformation appInformation;

        public SignInDialogManager(AppInformation appInformation)
        {
            this.appInformation = appInformation;
        }

        /// <summary>
        /// Displays the web UI dialog and returns the caller verifier value.
        /// </summary>
        /// <returns>The output from the dialog, application authentication results.</returns>
        public AppAuthentication SignIn()
        {
            // WPF windows and the WebBrowser control need an STA thread, so the dialog runs on its
            // own thread.
            Thread thread = new Thread(this.LaunchLoginDialog);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the caller until the dialog closes, so AuthInfo is complete when it is
            // returned.
            thread.Join();

            return this.appInformation.AuthInfo;
        }

        /// <summary>
        /// Launches the login dialog.
        /// </summary>
        private void LaunchLoginDialog()
        {
            var signInDialog = new SignInDialog();
            signInDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            AuthorizationException ex;
            try
            {
                signInDialog.AppInformation = this.appInformation;
                bool? dialogResult = signInDialog.ShowDialog();
                // A cancelled or closed dialog with no recorded error still gets a generic
                // AuthorizationException, so callers can rely on Error to detect failure.
                if (dialogResult == false || dialogResult == null)
                {
                    if (this.appInformation.AuthInfo.Error == null)
                    {
                        this.appInformation.AuthInfo.Error = new AuthorizationException();
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions never leave the worker thread; they are stored as AuthInfo.Error
                // instead.
                ex = err as AuthorizationException;

                // Any unknown exception we will make it an AuthorizationException exception
                if (ex == null)
                {
                    ex = new AuthorizationException(err.Message, err);
                }

                this.appInformation.AuthInfo.Error = ex;
            }
        }
    }
}
