using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldalor.DevStore.Authentication;
using Eldalor.DevStore.Client;
using Eldalor.DevStore.Common;
using Eldalor.DevStore.Contracts.Payload;
using Eldalor.DevStore.Domain;
using Clide;
using Clide.CommonComposition;
using Clide.Events;
using Microsoft.IdentityModel.Claims;
using Newtonsoft.Json;
using ObvaFen.Services.Network;

namespace Eldalor.DevStore.Client.Authentication
{
	/// <summary>
	/// Implements the <see cref="IAuthenticationService"/> service that 
	/// keeps track of the user and of its authentication status.
	/// </summary>
	[Component(IsSingleton = true)]
	internal class AuthenticationService : IAuthenticationService
	{
		#region Fields

		private readonly object lockObject = new object();
		private readonly IAuthenticationContext authenticationContext;
		private readonly IInteractiveAuthenticationService interactiveAuthentication;
		private readonly IProtectedStore credentialsStore;
		private readonly Func<IAuthenticationClient> authenticationClientFactory;

        // Controls whether a new background authentication task should start.
		private int shouldAuthenticateInBackground = 1;


		private IShellEvents shellEvents;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationService"/> class.
        /// </summary>
        /// <param name="authenticationContext">The authentication context.</param>
        /// <param name="interactiveAuthentication">The interactive authentication.</param>
        /// <param name="clientFactory">The client factory.</param>
        /// <param name="shellEvents">The shell events.</param>
        public AuthenticationService(IAuthenticationContext authenticationContext, IInteractiveAuthenticationService interactiveAuthentication, IHttpClientFactory clientFactory, IShellEvents shellEvents)
			: this(authenticationContext, interactiveAuthentication, () => new AuthenticationClient(clientFactory), shellEvents, new ProtectedStore())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationService" /> class.
        /// </summary>
        /// <param name="authenticationContext">The authentication context.</param>
        /// <param name="interactiveAuthentication">The interactive authentication.</param>
        /// <param name="authenticationClientFactory">The authentication client factory.</param>
        /// <param name="shellEvents">The shell events.</param>
        /// <param name="credentialsStore">The credentialsStore.</param>
        internal AuthenticationService(IAuthenticationContext authenticationContext, IInteractiveAuthenticationService interactiveAuthentication, Func<IAuthenticationClient> authenticationClientFactory, IShellEvents shellEvents, IProtectedStore credentialsStore)
		{
			this.authenticationContext = authenticationContext;
			this.interactiveAuthentication = interactiveAuthentication;
			this.authenticationClientFactory = authenticationClientFactory;
			this.credentialsStore = credentialsStore;
			// Subscriptions are made last, after every field they touch is assigned.
			this.shellEvents = shellEvents;

			// Schedule the background authentication.
			BackgroundAuthenticateSubject.Subscribe(x => OnBackgroundAuthenticate());

			// Tracking changes in the status of the service.
			this.authenticationContext.ServiceStatus.OnlineChanged.Subscribe(OnServiceOnlineChanged);
		}

		#endregion

		#region IAuthenticationService Members

		private enum TimerAction
		{
			Stop = 0,
			Restart = 1
		}

		/// <summary>
		/// Gets an <see cref="IObservable{Unit}"/> sequence that ticks whenever the background authentication process must start.
		/// </summary>
		/// <value>
		/// The background authentication subject.
		/// </value>
		internal virtual IObservable<Unit> BackgroundAuthenticateSubject
		{
			// A new observable is built on each read; the constructor subscribes once.
			get
			{
				// Checks whether the environment is initialized.
				var shellInitialized = Observable.FromEventPattern(a => shellEvents.Initialized += a, a => shellEvents.Initialized -= a)
                                                 .Select(x => Unit.Default);

                // Ticks periodically once the shell is initialized, and when it gets initialized.
                return Observable.Merge(Observable.Interval(Constants.PingInterval)
                                                .Where(x => this.shellEvents.IsInitialized)
                                                .Select(x => Unit.Default),
                                        shellInitialized);
			}
		}

		/// <summary>
		/// Authenticates the current user based on a possibly cached identity token.
		/// </summary>
		/// <returns>
		/// A task that returns <b>true</b> when a user was successfully authenticated.
		/// </returns>
		public Task<bool> Authenticate()
		{
			return Task.Factory.StartNew(AuthenticateForced).ContinueWith(t =>
				{
					if (t.Exception != null)
					{
						tracer.TraceError((Exception)t.Exception, "Forced authentication failed unexpectedly.");
						return false;
					}

					return t.Result;
				});
		}

		/// <summary>
		/// Signs the out.
		/// </summary>
		public void SignOut()
		{
			lock (this.lockObject)
			{
				if (this.authenticationContext.User.IsAuthenticated)
				{
					this.credentialsStore.Clear();
					this.authenticationContext.ChangeUser(ClaimsIdentity.AnonymousIdentity);
				}
			}
		}

		#endregion

		#region Private Methods

		private void OnServiceOnlineChanged(bool isOnline)
		{
			if (!isOnline)
			{
				this.authenticationContext.ChangeUser(this.authenticationContext.User.CreateOffline());
			}
		}

		private void OnBackgroundAuthenticate()
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					// Atomically claims the flag so overlapping ticks never run two background
					// attempts; it stays 0 after a Stop, ending further background checks.
					if (Interlocked.Exchange(ref shouldAuthenticateInBackground, 0) != 0)
					{
						using (tracer.StartActivity("Performing background authentication."))
						{
							if (TryAuthenticate(false) == TimerAction.Restart)
							{
								// Re-arms background authentication only when the attempt asks for
								// a restart.
								shouldAuthenticateInBackground = 1;
							}
						}
					}
				}
				catch
				{
				}
			});
		}

		private TimerAction TryAuthenticate(bool forced = false)
		{
			lock (this.lockObject)
			{
				// A forced attempt first asks an offline service to recheck itself before the
				// online branch is chosen.
				if (!this.authenticationContext.ServiceStatus.IsOnline && forced)
				{
					this.authenticationContext.ServiceStatus.Refresh();
				}

				var user = this.authenticationContext.User;

				if (this.authenticationContext.ServiceStatus.IsOnline)
				{
					if (user.IsAuthenticated)
					{
						if (user.IsOnline())
						{
							return TimerAction.Stop;
						}

						// An authenticated but offline user is revalidated with the token kept in
						// its claims.
						if (IsValid(new SimpleWebToken(user.GetSwt())))
						{
							tracer.TraceVerbose("Offline user was successfully authenticated against server in background. Marking as online.");
							this.authenticationContext.ChangeUser(user.CreateOnline());
							return TimerAction.Stop;
						}

						tracer.TraceWarning("Offline user was not successfully authenticated against server. Signing Out.");
						// SignOut takes the same lock again; Monitor locks are re-entrant, so this
						// does not deadlock.
						this.SignOut();
					}

					// After a failed revalidation or for an anonymous user, falls back to the
					// stored token.
					var swt = this.credentialsStore.Retrieve();
					if (!string.IsNullOrEmpty(swt))
					{
						var token = new SimpleWebToken(swt);
						if (IsValid(token))
						{
							var identity = token.ClaimsIdentity.CreateOnline();
							this.authenticationContext.ChangeUser(identity);
							tracer.TraceInformation("Authenticated user using cached credentials. User '{0}' successfully authenticated.", identity.Name);
							return TimerAction.Stop;
						}

						// A stored token that fails validation is dropped so it is not retried.
						this.credentialsStore.Clear();
					}

					// Only forced attempts show the interactive dialog; background ticks never
					// prompt the user.
					if (forced)
					{
						try
						{
							var identity = this.interactiveAuthentication.Authenticate();
							if (!identity.IsAuthenticated)
							{
								tracer.TraceInformation("Authentication cancelled by user.");
								this.authenticationContext.ChangeUser(identity);
								return TimerAction.Stop;
							}

							identity = identity.CreateOnline();
							tracer.TraceVerbose("User '{0}' successfully authenticated.", identity.Name);

							// Tokens expiring within two days of now are used but not persisted.
							if (identity.GetExpiration() > GetExpirationCachingThreshold())
							{
								this.credentialsStore.Store(identity.GetSwt());
							}

							this.authenticationContext.ChangeUser(identity);
							return TimerAction.Stop;
						}
						catch (Exception e)
						{
							tracer.TraceError(e, "Failed to authenticate.");
							return TimerAction.Restart;
						}
					}
				}
				else
				{
					// Offline: only an anonymous user is restored, checking expiry locally without
					// calling the server.
					if (!user.IsAuthenticated)
					{
						var swt = this.credentialsStore.Retrieve();
						if (!string.IsNullOrEmpty(swt))
						{
							var token = new SimpleWebToken(swt);
							if (IsValid(token, false))
							{
								var identity = token.ClaimsIdentity;
								this.authenticationContext.ChangeUser(identity);
								tracer.TraceInformation("Authenticated user using cached credentials in OFFLINE mode. User '{0}'.", identity.Name);
								return TimerAction.Restart;
							}

							this.credentialsStore.Clear();
						}
					}
				}
			}

			// We return an action to restart the timer so that it
			// checks periodically for the authentication service to become available.
			return TimerAction.Restart;
		}

		private DateTime GetExpirationCachingThreshold()
		{
			// The threshold is two days ahead of the current UTC time.
			return DateTime.UtcNow.AddDays(2);
		}

		// Authenticate the current user.
		private bool AuthenticateForced()
		{
			// No point in checking if we have cached authentication.
			if (this.authenticationContext.User.IsOnline())
				return true;

			using (tracer.StartActivity("Attempting forced authentication."))
			{
				TryAuthenticate(true);

				// Success is judged from the resulting user, not from the timer action
				// TryAuthenticate returns.
				var authenticated = this.authenticationContext.User.IsAuthenticated;
				if (!authenticated)
					tracer.TraceWarning("Forced authentication failed.");

				return authenticated;
			}
		}
		#endregion

		#region Miscellaneous members

		private bool IsValid(SimpleWebToken token, bool validateAgainstServer = true)
		{
			// Expired tokens are rejected before any network call is made.
			if (token != null && token.ClaimsIdentity.GetExpiration() > DateTime.UtcNow)
			{
				// We're done if we don't have to validate with the server
				if (!validateAgainstServer)
				{
					// Trust and return.
					return true;
				}

				try
				{
					var client = this.authenticationClientFactory();

					// Otherwise, validate the token with the server.
					if (client.IsValid(token.ToString()))
					{
						// Valid and validated with server.
						return true;
					}
				}
				catch (Exception e)
				{
					tracer.TraceError(e, "Error while checking validity of cached access token. Marking token as invalid.");
				}
			}

			return false;
		}

		private static readonly ITraceSource tracer = Tracer.GetSourceFor<AuthenticationService>();

		#endregion
	}
}
