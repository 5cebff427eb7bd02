using System;
using System.Collections.ObjectModel;

namespace Eldalor.DevStore.Client.Authentication
{
	/// <summary>
	/// Encapsulates state information about the application, its consent root 
	/// and authentication context.
	/// </summary>
	internal class AppInformation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AppInformation"/> class.
		/// </summary>
		public AppInformation()
		{
			// Trailing slash matters: relative URIs resolve under this path rather than replacing
			// its last segment.
			ConsentRoot = new Uri("https://auth.store.example/Authentication/");
			RequestedOffers = new Collection<string> { "Market.Update" };
			AuthInfo = new AppAuthentication();
		}

		/// <summary>
		/// Gets or sets the consent root.
		/// </summary>
		/// <value>
		/// The consent root.
		/// </value>
		public virtual Uri ConsentRoot { get; set; }

		/// <summary>
		/// Gets the requested offers.
		/// </summary>
		/// <value>
		/// The requested offers.
		/// </value>
		public virtual Collection<string> RequestedOffers { get; set; }

		/// <summary>
		/// Gets or sets the authentication information.
		/// </summary>
		/// <value>
		/// The authentication information.
		/// </value>
		public virtual AppAuthentication AuthInfo { get; internal set; }

		/// <summary>
		/// Gets the consent URL.
		/// </summary>
		/// <value>
		/// The consent URL.
		/// </value>
		internal virtual Uri ConsentUrl
		{
			get
			{
				// With the root above this yields ".../Authentication/LogOn"; a null root gives a
				// null URL instead of throwing.
				return this.ConsentRoot != null ? new Uri(this.ConsentRoot, "LogOn") : null;
			}
		}
	}
}
