using System;
using System.Reactive.Subjects;
using Clide;
using Clide.CommonComposition;
using Microsoft.IdentityModel.Claims;

namespace Eldalor.DevStore.Client.Authentication
{
	/// <summary>
	/// Implements <see cref="IAuthenticationContext"/> for a <see cref="IClaimsIdentity"/>.
	/// </summary>
	[Component(IsSingleton = true)]
	internal class AuthenticationContext : IAuthenticationContext, IAuthenticationStatus
	{
		#region Fields

		private readonly IResourceStatus serviceStatus;
		/// <summary>
		/// Publishes every identity change; it has no replay, so late subscribers must read User
		/// for the current value.
		/// </summary>
		private readonly Subject<IClaimsIdentity> subject = new Subject<IClaimsIdentity>();

		/// <summary>
		/// Starts anonymous, so User is never null.
		/// </summary>
		private IClaimsIdentity user = ClaimsIdentity.AnonymousIdentity;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthenticationContext"/> class.
		/// </summary>
		/// <param name="authenticationServiceStatus">The authentication service status.</param>
		public AuthenticationContext(IResourceStatus authenticationServiceStatus)
		{
			this.serviceStatus = authenticationServiceStatus;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the authentication changed notification.
		/// </summary>
		/// <value>
		/// The authentication changed.
		/// </value>
		public IObservable<IClaimsIdentity> AuthenticationChanged
		{
			get { return this.subject; }
		}

		/// <summary>
		/// Gets the current authenticated user.
		/// </summary>
		/// <value>
		/// The user.
		/// </value>
		public IClaimsIdentity User
		{
			get { return this.user; }
		}

		/// <summary>
		/// Gets the status of the service that returns authentication information.
		/// </summary>
		/// <value>
		/// The status of the service that provides this authentication information.
		/// </value>
		public IResourceStatus ServiceStatus 
		{
			get { return this.serviceStatus; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Changes the identity of the user.
		/// </summary>
		/// <param name="identity">The identity.</param>
		public void ChangeUser(IClaimsIdentity identity)
		{
			Guard.NotNull(() => identity, identity);

			// The field is set before notifying, so subscribers reading User see the new identity.
			user = identity;
			subject.OnNext(identity);
		}


		#endregion
	}
}
