namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Custom claims for this application.
	/// </summary>
	public static class ClaimTypes
	{
		/// <summary>
		/// Claim that holds the customer id of the currently logged in user.
		/// </summary>
		public const string Name = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";

		/// <summary>
		/// Claim that holds the online status of the web site.
		/// </summary>
		public const string IsOnline = "http://www.wovs.com/schemas/isOnline";

		/// <summary>
		/// Claim holding the actual SWT token replica. This is used by the VsIDE extension to revalidate the user out of 
		/// process when trying to compute requests that cannot be issued from the extension itself.
		/// </summary>
		public const string Swt = "http://www.wovs.com/schemas/swt";

		/// <summary>
		/// Claim holding the token expiration date/time.
		/// </summary>
		public const string Expiration = "http://schemas.microsoft.com/ws/2008/06/identity/claims/expiration";
	}
}
