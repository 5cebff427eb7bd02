using System;
using System.Net.Http;
using Eldalor.DevStore.Client.Authentication;
using Eldalor.DevStore.Contracts.Payload;
using Eldalor.DevStore.Domain;
using Eldalor.DevStore.Client;
using ObvaFen.Services.Network;

namespace Eldalor.DevStore.Client.Authentication
{
	/// <summary>
	/// REST Client for the Authentication backend service.
	/// </summary>
	[Clide.CommonComposition.Component]
	internal class AuthenticationClient : IAuthenticationClient
	{
		#region Fields
		/// <summary>
		/// Relative action names, resolved against the authentication root URL when posting.
		/// </summary>
		private const string SignInAction = "SignIn";
		private const string IsValidAction = "Ping";
		private readonly string authenticationRootUrl;
		private IHttpClientFactory httpFactory;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthenticationClient"/> class.
		/// </summary>
		/// <param name="factory">The factory.</param>
		public AuthenticationClient(IHttpClientFactory factory)
			: this("https://api.store.example/auth/", factory)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthenticationClient"/> class.
		/// </summary>
		/// <param name="authenticationRootUrl">The authentication root URL.</param>
		/// <param name="factory">The factory.</param>
		public AuthenticationClient(string authenticationRootUrl, IHttpClientFactory factory)
		{
			this.authenticationRootUrl = authenticationRootUrl;
			this.httpFactory = factory;
		}
		#endregion

		#region IAuthenticationClient Members

        private static readonly ITraceSource tracer = Tracer.GetSourceFor<AuthenticationClient>();


		/// <summary>
		/// Signs the user in.
		/// </summary>
		/// <param name="verificationCode">The client verifier.</param>
		/// <param name="expiration">The expiration.</param>
		/// <returns>A signed web token.</returns>
		public string SignIn(string verificationCode, long expiration)
		{
			// The verifier and its expiry are wrapped in a JSON token payload for the sign-in
			// post.
			var token = new Token
				{
					Data = verificationCode,
					Expiration = expiration
				};
			try
			{
				using (var client = this.httpFactory.CreateClient(this.authenticationRootUrl))
				{
					var response = client.Post(SignInAction, new JsonContent(token));
					if (response.IsSuccessStatusCode)
					{
						// The body of a successful response is the token itself.
						return response.Content.ReadAsString();
					}
				}
			}
			catch (Exception e)
			{
				// Transport or serialization errors are traced and turned into a null result, same
				// as a non-success status.
				tracer.TraceError(e);
			}

			return null;
		}

		/// <summary>
		/// Determines whether the specified SWT is valid.
		/// </summary>
		/// <param name="token">The SWT.</param>
		/// <returns>
		///   <c>true</c> if the specified SWT is valid; otherwise, <c>false</c>.
		/// </returns>
		public bool IsValid(string token)
		{
			try
			{
				using (var client = this.httpFactory.CreateClient(this.authenticationRootUrl))
				{
					// The token travels as the auth header; the empty body exists only because the
					// endpoint is a post.
					client.AddAuthenticationHeader(token);
					var response = client.Post(IsValidAction, new StringContent(string.Empty));
					if (response.IsSuccessStatusCode)
					{
						return true;
					}
				}
			}
			catch (Exception e)
			{
				tracer.TraceError(e);
			}

			// Any failure, including exceptions, reads as an invalid token, so callers cannot tell
			// an unreachable server from a rejected token.
			return false;
		}
		#endregion
	}
}
