using System;
using Microsoft.IdentityModel.Claims;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Read-only service that knows the authenticated user.
	/// </summary>
	public interface IAuthenticationStatus
	{
		/// <summary>
		/// Gets the observable that signals authentication changes.
		/// </summary>
		IObservable<IClaimsIdentity> AuthenticationChanged { get; }

		/// <summary>
		/// Gets the authenticated user information.
		/// </summary>
		IClaimsIdentity User { get; }
	}
}
