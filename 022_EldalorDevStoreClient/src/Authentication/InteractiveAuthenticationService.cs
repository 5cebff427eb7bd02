/*
 * Signs the user in interactively and turns the result into a claims identity. A dialog manager
 * returns a client verifier and an expiration, and the authentication client exchanges them for a
 * signed web token. The token's claims, plus one claim holding the raw token, form the returned
 * identity. A dialog error, an empty token, a sign-in exception or an AuthorizationException is
 * traced and answered with the anonymous identity. Other exceptions raised outside the inner try
 * propagate to the caller.
 */
using System;
using System.Linq;
using Eldalor.DevStore.Client;
using Eldalor.DevStore.Authentication;
using Clide;
using Clide.CommonComposition;
using Microsoft.IdentityModel.Claims;
using ObvaFen.Services.Network;
using System.Net;

namespace Eldalor.DevStore.Client.Authentication
{
    /// <summary>
    /// Service to authenticate the user and provide its profile information.
    /// </summary>
    [Component(IsSingleton = true)]
    internal class InteractiveAuthenticationService : IInteractiveAuthenticationService
    {
        #region Fields

        /// <summary>
        /// Invoked once per Authenticate call to get the dialog manager that runs the sign-in.
        /// </summary>
        private readonly Func<ISignInDialogManager> signInDialogManagerFactory;
        private readonly IUIThread uiThread;

        /// <summary>
        /// Invoked once per Authenticate call; the returned client is disposed after SignIn only
        /// when it implements IDisposable.
        /// </summary>
        private readonly Func<IAuthenticationClient> authenticationClientFactory;
        private readonly IHttpClientFactory httpFactory;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractiveAuthenticationService"/> class.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="signInDialogManagerFactory">The sign in dialog manager factory.</param>
        /// <param name="uiThread">The UI thread.</param>
        /// <param name="httpFactory">The HTTP client factory.</param>
        internal InteractiveAuthenticationService(Func<IAuthenticationClient> authenticationClient, Func<ISignInDialogManager> signInDialogManagerFactory, IUIThread uiThread, IHttpClientFactory httpFactory)
        {
            // Null is rejected for the dialog factory, the UI thread and the HTTP factory; the
            // authentication client factory is stored without a check.
            Guard.NotNull(() => signInDialogManagerFactory, signInDialogManagerFactory);
            Guard.NotNull(() => uiThread, uiThread);
            Guard.NotNull(() => httpFactory, httpFactory);

            this.authenticationClientFactory = authenticationClient;
            this.signInDialogManagerFactory = signInDialogManagerFactory;
            this.uiThread = uiThread;

            this.httpFactory = httpFactory;
        }

        #region Public Methods

        /// <summary>
        /// Authenticates the user interactively.
        /// </summary>
        /// <returns>The authenticated <see cref="IClaimsIdentity"/>, or the anonymous identity if authentication failed or was cancelled.</returns>
        public IClaimsIdentity Authenticate()
        {
            using (tracer.StartActivity("Performing forced WoVS authentication"))
            {
                try
                {
                    // The dialog's result supplies the Error, ClientVerifier and ExpiresOn values
                    // that the rest of this method reads.
                    var appInfo = this.signInDialogManagerFactory().SignIn();

                    // With a non-null Error there is no verifier to exchange.
                    // AuthenticationService sees the anonymous identity as not authenticated,
                    // records it as the user and stops instead of retrying.
                    if (appInfo.Error != null)
                    {
                        tracer.TraceError("Failed to authenticate with WoVS: {0}", appInfo.Error);
                        return ClaimsIdentity.AnonymousIdentity;
                    }

                    tracer.TraceVerbose("WoVS successfully returned a client verification code.");

                    var client = this.authenticationClientFactory();
                    string swt;

                    // When the client is not IDisposable, the `as` yields null and this using
                    // block disposes nothing.
                    using (client as IDisposable)
                    {
                        try
                        {
                            swt = client
                                    .SignIn(appInfo.ClientVerifier, appInfo.ExpiresOn);

                            // AuthenticationClient.SignIn returns null after a non-success status
                            // or a caught exception, so an empty result is the usual failure
                            // signal here.
                            if (string.IsNullOrEmpty(swt))
                            {
                                tracer.TraceError("Failed to authenticate with WoVS: the authentication service did not return a valid token.");
                                return ClaimsIdentity.AnonymousIdentity;
                            }
                        }
                        catch (Exception e)
                        {
                            tracer.TraceError("Failed to authenticate to WoVS: {0}", e);
                            return ClaimsIdentity.AnonymousIdentity;
                        }
                    }

                    tracer.TraceVerbose("WoVS successfully returned an authentication token.");
                    // The token is parsed outside the inner try, so a malformed token is caught
                    // here only if parsing throws an AuthorizationException.
                    var swtClaims = new SimpleWebToken(swt).ClaimsIdentity.Claims;


                    // The raw token is kept as an extra claim so it travels with the identity;
                    // AuthenticationService later caches or revalidates the token it gets from the
                    // identity.
                    var identity = new ClaimsIdentity(swtClaims.Union(new[] { new Claim("http://www.wovs.com/schemas/swt", swt) }));

                    return identity;

                }
                catch (AuthorizationException e)
                {
                    // When a WebException is wrapped, only the inner exception is traced; both
                    // branches return the anonymous identity.
                    if (e.InnerException != null && e.InnerException is WebException)
                    {
                        tracer.TraceError("Failed to authenticate: {0}", e.InnerException);
                        return ClaimsIdentity.AnonymousIdentity;
                    }

                    tracer.TraceError("Failed to authenticate: {0}", e);
                    return ClaimsIdentity.AnonymousIdentity;
                }
            }
        }
        #endregion

        #region Instrumentation

        /// <summary>
        /// A shared static trace source; failures in Authenticate are reported here rather than
        /// thrown.
        /// </summary>
        private static readonly ITraceSource tracer = Tracer.GetSourceFor<InteractiveAuthenticationService>();
        #endregion
    }
}
