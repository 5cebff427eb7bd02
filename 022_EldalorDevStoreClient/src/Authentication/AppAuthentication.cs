using System;

namespace Eldalor.DevStore.Client.Authentication
{
	/// <summary>
	/// Represents the authentication for an app session.
	/// </summary>
	internal class AppAuthentication
	{
		/// <summary>
		/// Gets or sets the client verifier.
		/// </summary>
		/// <value>
		/// The client verifier.
		/// </value>
		public virtual string ClientVerifier { get; set; }
		/// <summary>
		/// Gets or sets the expires on.
		/// </summary>
		/// <value>
		/// The expires on.
		/// </value>
		public virtual long ExpiresOn { get; set; }

		/// <summary>
		/// Gets or sets the error.
		/// </summary>
		/// <value>
		/// The error.
		/// </value>
		public virtual Exception Error { get; internal set; }
	}
}
