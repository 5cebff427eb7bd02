using System.Threading.Tasks;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Service that provides user authentication information.
	/// </summary>
	public interface IAuthenticationService
	{
		/// <summary>
		/// Performs the authentication.
		/// </summary>
		/// <returns><code>true</code> if the authentication was successful</returns>
		Task<bool> Authenticate();

		/// <summary>
		/// Signs the user out.
		/// </summary>
		void SignOut();
	}
}
