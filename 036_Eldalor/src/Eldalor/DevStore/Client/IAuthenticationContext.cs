using Microsoft.IdentityModel.Claims;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Combination of read-only authentication status and write operation to change authenticated user.
	/// </summary>
	public interface IAuthenticationContext : IAuthenticationStatus
	{
		/// <summary>
		/// Changes the authenticated user.
		/// </summary>
		/// <param name="identity">The identity.</param>
		void ChangeUser(IClaimsIdentity identity);

		/// <summary>
		/// Gets the service status.
		/// </summary>
		IResourceStatus ServiceStatus { get; }
	}
}
